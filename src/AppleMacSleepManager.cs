using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
using DG.Tweening;




#if UNITY_STANDALONE_OSX
#endif

public class AppleMacSleepManager : MonoBehaviour
    {

        static bool sleepManagerCalled = false;        

        void Start()
        {
            if (Application.platform == RuntimePlatform.OSXPlayer)
            {
                if (!sleepManagerCalled)
                {
                    string path = "Dorvino";
                    MacOSSleepManagerPlugin.Enable(path);                                        
                    sleepManagerCalled = true;
                }
            }
        }
    }
