// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (Unity is not rebuilt): the active platform (set by PlayGamesPlatform.Activate) and its local user.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser { get { return Active.localUser; } }

        // the stand-in has no achievements screen
        public static void ShowAchievementsUI()
        {
        }
    }
}
