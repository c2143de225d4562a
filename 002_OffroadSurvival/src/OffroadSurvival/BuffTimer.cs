/*
 * Adds up frame time and reports true once the total reaches the interval, then restarts from
 * zero. IsRawValue makes it read the interval without its modifiers.
 */
namespace OffroadSurvival
{
	public class BuffTimer
	{
		bool isRawValue = false;

		float currentTimeOffset;
		SimpleParameter intervalSec = new SimpleParameter();

		public SimpleParameter IntervalSec
		{
			get => intervalSec;
			set => intervalSec = value;
		}

		public bool IsRawValue
		{
			get => isRawValue;
			set => isRawValue = value;
		}

		public bool Update( float deltaTime )
		{
			currentTimeOffset += deltaTime;

			float interval = intervalSec.CurValue;
			
			if(isRawValue)
				interval = intervalSec.CurValueWithoutMods;

			if(currentTimeOffset >= interval)
			{
				// Any overshoot is discarded. With an interval of 1 and frames of 0.4 seconds it
				// fires at 1.2, so real periods are at or above the interval, and an interval of 0
				// or less fires on every call.
				currentTimeOffset = 0.0f;
				return true;
			}

			return false;
		}
	}
}
