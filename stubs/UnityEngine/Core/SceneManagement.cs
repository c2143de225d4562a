// Stand-in for Unity: scenes and SceneManager. Scenes are not written here; a host or a test registers
// each scene by name with a builder that creates its objects (RegisterScene, not a Unity API). Loading a
// scene destroys every object not kept by DontDestroyOnLoad, builds the new one, wakes it and raises
// sceneLoaded; LoadScene completes at the end of the frame and LoadSceneAsync over a few frames.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal SceneData data;
        public string name { get { return data?.name; } }
        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }
        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }
        public override bool Equals(object o) { return o is Scene s && s.data == data; }
        public override int GetHashCode() { return data?.GetHashCode() ?? 0; }
    }

    internal sealed class SceneData
    {
        public string name;
        public Scene Handle { get { return new Scene { data = this }; } }
        public GameObject[] Roots()
        {
            return EngineLoop.SceneObjects().Where(go => go.sceneData == this && go.transform.parent == null).ToArray();
        }
    }

    internal sealed class SceneDefinition
    {
        public string name, path;
        public Action build;
        public bool inBuild;
    }

    public static class SceneManager
    {
        static readonly List<SceneDefinition> registered = new List<SceneDefinition>();
        static SceneData active, building;
        static SceneDefinition pending;
        internal static SceneData dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Registers a scene the code may load, as the build settings or a level bundle would hold it.</summary>
        public static void RegisterScene(string name, Action build, bool inBuildSettings = true)
        {
            registered.RemoveAll(d => d.name == name);
            registered.Add(new SceneDefinition { name = name, path = "Assets/Scenes/" + name + ".unity", build = build, inBuild = inBuildSettings });
        }

        internal static SceneData CreatingScene
        {
            get { return building ?? active ?? (active = new SceneData { name = "Untitled" }); }
        }

        public static int sceneCountInBuildSettings { get { return registered.Count(d => d.inBuild); } }
        /// <summary>
        /// The count is 1 once a scene has been loaded, or once GetActiveScene has created
        /// "Untitled", and 0 before that. Scenes are never added, so it never goes above 1, unlike
        /// Unity's count of every loaded scene.
        /// </summary>
        public static int sceneCount { get { return active != null ? 1 : 0; } }
        public static Scene GetActiveScene() { return CreatingScene.Handle; }

        public static Scene GetSceneAt(int index)
        {
            if (index != 0 || active == null) throw new ArgumentException("Invalid scene index " + index);
            return active.Handle;
        }

        static SceneDefinition Find(string nameOrPath)
        {
            string shortName = System.IO.Path.GetFileNameWithoutExtension(nameOrPath);
            SceneDefinition d = registered.FirstOrDefault(r => r.name == nameOrPath || r.path == nameOrPath)
                ?? registered.FirstOrDefault(r => r.name == shortName);
            if (d != null && (d.inBuild || AssetBundle.HoldsScene(nameOrPath, d.name))) return d;
            Debug.LogError("Scene '" + nameOrPath + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }

        static SceneDefinition Find(int buildIndex)
        {
            SceneDefinition d = registered.Where(r => r.inBuild).ElementAtOrDefault(buildIndex);
            if (d == null) Debug.LogError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings.");
            return d;
        }

        public static void LoadScene(string sceneName) { pending = Find(sceneName) ?? pending; }
        public static void LoadScene(int sceneBuildIndex) { pending = Find(sceneBuildIndex) ?? pending; }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadAsync(Find(sceneName)); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadAsync(Find(sceneBuildIndex)); }

        static AsyncOperation LoadAsync(SceneDefinition d)
        {
            if (d == null) return null;
            var op = new AsyncOperation(0.3f, 0.9f, () => Load(d));
            EngineLoop.operations.Add(op);
            return op;
        }

        internal static void ProcessPending()
        {
            if (pending == null) return;
            SceneDefinition d = pending;
            pending = null;
            Load(d);
        }

        static void Load(SceneDefinition d)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go.sceneData != dontDestroyScene && go.transform.parent == null && !go.destroyed) EngineLoop.DestroyNow(go);
            active = new SceneData { name = d.name };
            building = active;
            EngineLoop.loading = true;
            try { d.build?.Invoke(); }
            catch (Exception e) { EngineLoop.Report(e); }
            finally
            {
                EngineLoop.loading = false;
                building = null;
            }
            foreach (GameObject root in active.Roots()) EngineLoop.Activate(root);
            sceneLoaded?.Invoke(active.Handle, LoadSceneMode.Single);
        }

        internal static void ResetState()
        {
            registered.Clear();
            active = building = null;
            pending = null;
            sceneLoaded = null;
            dontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Stand-in for Unity's AsyncOperation: progress advances by a step each frame up to its hold value;
    /// then, when activation is allowed, the operation's work runs and it is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        readonly float step, hold;
        readonly Action finish;

        internal AsyncOperation(float step, float hold, Action finish)
        {
            this.step = step; this.hold = hold; this.finish = finish;
        }

        public float progress { get; private set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Tick()
        {
            if (isDone) return;
            progress = Mathf.Min(hold, progress + step);
            if (progress < hold || !allowSceneActivation) return;
            Finish();
            progress = 1f;
            isDone = true;
        }

        internal virtual void Finish() { finish?.Invoke(); }

        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation(1f, 1f, null);
            op.Tick();
            return op;
        }
    }
}
