/*
 * Applies ramming hits to other damage receivers when the car is moving at least the minimum ram
 * speed and the receiver is active and belongs to one of the enemy teams. A trigger contact only
 * calls PrepareHardBlow. The collision path does the real work: it scales the Damage parameter's
 * range by speed, pushes the victim away from this object and pushes the car back along its flat
 * velocity. That collision path runs only when another component calls OnCollisionEnterCustom.
 */
using OffroadSurvival.Config;
using UnityEngine;

namespace OffroadSurvival
{
	public class CarRam : MonoBehaviour
	{
		[SerializeField]
		private DamageReceiverTeam[] enemyTeams;
		[SerializeField]
		private float minVelocityByRam;
		[SerializeField]
		private float maxVelocityByRam;
		[SerializeField]
		private RCC_CarControllerV3 carControl;
		[SerializeField]
		private ParametersSystem paramSystem;

		private void OnTriggerEnter(Collider other)
		{
			IDamageReceiver receiver = other.gameObject.GetComponent<IDamageReceiver>();
			if(receiver != null)
			{
				// A trigger contact deals no damage or force; it only warns the receiver that a
				// hard blow may follow.
				if( carControl.speed >= minVelocityByRam 
					&& CheckForEnemies(receiver) && receiver.IsActived)
				{
					receiver.PrepareHardBlow();
				}
			}
		}

		public void OnCollisionEnterCustom(Collision collision)
		{
			IDamageReceiver recv = collision.gameObject.GetComponent<IDamageReceiver>();
			if (recv != null)
			{
				if (carControl.speed >= minVelocityByRam 
					&& CheckForEnemies(recv) && recv.IsActived)
				{
					// Damage runs from the Damage parameter's Min at minVelocityByRam up to its
					// Max at maxVelocityByRam.
					Parameter damageParam = paramSystem.FindParam(ParameterType.Damage);
					// Where the speed lies between the minimum and the maximum, from 0 to 1: with
					// min 10, max 30 and speed 20 the ratio is 0.5; at max and above damage is damageParam.Max.
					float speedRatio = Mathf.Clamp01((carControl.speed - minVelocityByRam) / (maxVelocityByRam - minVelocityByRam));
					float damageValue = damageParam.Min + (damageParam.Max - damageParam.Min) * speedRatio;
					recv.ReceiveDamage(damageValue);

					Rigidbody carRB = carControl.GetComponent<Rigidbody>();
					Vector3 dir = (collision.gameObject.transform.position - gameObject.transform.position).normalized;
					//Jam
					float massMult = carRB.mass * collision.rigidbody.mass;
					recv.HardBlow(dir, speedRatio * massMult * 0.005f, ForceMode.Impulse);

					//Player bounce
					Vector3 carVelocity = carRB.velocity;
					// The height is dropped before normalizing, so the bounce acts only
					// horizontally, against the car's direction of travel.
					carVelocity.y = 0;
					carVelocity.Normalize();
					// The victim's mass counts for at most 200, so a 500-mass victim bounces a
					// 1000-mass car like a 200-mass one.
					float massMult2 = carRB.mass * Mathf.Min(collision.rigidbody.mass, 200);
					carRB.AddForce(-carVelocity * speedRatio * massMult2 * 0.04f, ForceMode.Impulse);

					Debug.Log("Ram damage to victim "+collision.gameObject.name+": " + damageValue);
				}
			}
		}

		private bool CheckForEnemies(IDamageReceiver curReceiver)
		{
			DamageReceiverTeam curType = curReceiver.Team;
			// Only a team found in enemyTeams counts; an empty array blocks every ram.
			int curIndex = System.Array.FindIndex(enemyTeams, (curEnemy) =>
			{
				return curEnemy == curType;
			});
			return (curIndex != -1);
		}
	}
}
