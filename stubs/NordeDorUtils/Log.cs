// Stand-in for the NordeDor utility library's Log (Assets.NordeDor.Unity.Framework.Utils): writes a debug line through
// UnityEngine.Debug.Log.
namespace Assets.NordeDor.Unity.Framework.Utils
{
    public static class Log
    {
        public static void Debug(string message)
        {
            UnityEngine.Debug.Log(message);
        }
    }
}
