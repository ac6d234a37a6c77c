/*
 * Small working replacement for the HOTween tween library's callback types (namespace
 * Holoville.HOTween.Core); own code, written from the game's calls.
 */
namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();

		public delegate void TweenCallbackWParms(TweenEvent data);
	}

	/// <summary>Handed to a TweenCallbackWParms: the objects given with the callback.</summary>
	public class TweenEvent
	{
		public readonly object[] parms;

		public TweenEvent(object[] parms)
		{
			this.parms = parms;
		}
	}
}
