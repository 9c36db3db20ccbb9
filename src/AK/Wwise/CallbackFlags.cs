/*
 * Wraps a single unsigned integer in a serializable class so Unity can store it.
 */
namespace AK.Wwise
{
	[System.Serializable]
	public class CallbackFlags
	{
		public uint value;
	}
}
