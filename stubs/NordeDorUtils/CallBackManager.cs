// Stand-in for the CallBackManager utility (Assets.External_Assets.Utils.time): runs a callback once after a delay in
// seconds of game time, ticked by a MonoBehaviour created on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.External_Assets.Utils.time
{
    public class CallBackManager : MonoBehaviour
    {
        private class Pending
        {
            public float secondsLeft;
            public Action callback;
        }

        private static CallBackManager instance;
        private readonly List<Pending> pending = new List<Pending>();

        /// <summary>Created on first use; an engine reset destroys it together with its waiting callbacks.</summary>
        public static CallBackManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("CallBackManager").AddComponent<CallBackManager>();
                }
                return instance;
            }
        }

        /// <summary>Runs callback once after delay seconds. Every caller passes 0 as the last argument; it changes nothing.</summary>
        public void AddCallBack(float delay, Action callback, int unused)
        {
            pending.Add(new Pending { secondsLeft = delay, callback = callback });
        }

        private void Update()
        {
            foreach (Pending entry in pending.ToArray())
            {
                entry.secondsLeft -= Time.deltaTime;
                if (entry.secondsLeft <= 0f)
                {
                    pending.Remove(entry);
                    entry.callback();
                }
            }
        }
    }
}
