// Stand-in for Unity Ads (UnityEngine.Advertisements): never ready, no network; Show only prints a line through
// EngineHost.Output.
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return false;
        }

        public static void Show(string placementId)
        {
            EngineHost.Output("Ad: Unity Ads " + placementId + " shown");
        }
    }
}
