/*
 * Shows an aspect-matched splash image once per run, using a static flag shared by every instance.
 * Awake hides this object and its image and sets the flag, so each later instance also hides
 * itself at once. The fade coroutine brightens the image from black, holds it, darkens it, fades
 * its alpha out, then hides the object, releases the sprite and sets the flag. The ratio helper
 * picks which sprite to load.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


    public class AppleArcadeSplash : MonoBehaviour
    {
        [SerializeField]
        Image AppleArcadeSplashImage = null;

        /// <summary>
        /// Static, so the value survives scene loads and is shared by all instances; only this
        /// class can set it.
        /// </summary>
        static public bool AppleArcadeSplashFinished { get; private set; }

        private void Awake()
        {
        if (AppleArcadeSplashFinished)
        {
            gameObject.SetActive(false);
            AppleArcadeSplashImage.gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(false);
        AppleArcadeSplashImage.gameObject.SetActive(false);

        AppleArcadeSplashFinished = true;
        }

        // Start is called before the first frame update
        void Start()
    {
        if (AppleArcadeSplashFinished)
            return;
    }

    IEnumerator ArcadeSplashFadeCoroutine()
    {
        float t = 0f;

        while (t < 1f)
        {
            // Doubling deltaTime makes this fade-in and the darkening below each take about half a
            // second; the last step can pass 1, hence the exact colour set after the loop.
            t += (Time.deltaTime*2);
            AppleArcadeSplashImage.color = new Color(t, t, t, 1f);
            yield return null;
        }
        AppleArcadeSplashImage.color = new Color(1f, 1f, 1f, 1f);

        yield return new WaitForSeconds(1.75f);

        t = 1f;
        while (t > 0f)
        {
            t -= (Time.deltaTime*2) ;
            AppleArcadeSplashImage.color = new Color(t, t, t, 1f);
            yield return null;
        }

        // This last pass keeps the colour black and lowers alpha over about one second.
        t = 1f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            AppleArcadeSplashImage.color = new Color(0f, 0f, 0f, t);
            yield return null;
        }

            gameObject.SetActive(false);
        // The Image stops referencing the sprite before UnloadAsset frees it.
        Sprite spriteReference = AppleArcadeSplashImage.sprite;                
        AppleArcadeSplashImage.sprite = null;
        Resources.UnloadAsset(spriteReference);
        AppleArcadeSplashFinished = true;
    }

    Sprite GetAASpriteForRatio(float ratio)
    {
        float[] supportedRatios =
        {
            16.0f/9.0f,
            16.0f/10.0f,
            4.0f/3.0f,
            4.3f/3.0f,
            19.5f/9.0f
        };
        string[] spriteSplashNames =
        {
            "16x9 Landscape",
            "16x10 Landscape",
            "4x3 Landscape",
            "4.3x3 Landscape",
            "19.5x9 Landscape"
        };

        // Both arrays are matched by index. Example: ratio 1.5 gives differences 0.28, 0.1, 0.17,
        // 0.07 and 0.67, so "4.3x3 Landscape" wins; on a tie the strict comparison keeps the
        // earlier entry.
        string spriteSplashName = spriteSplashNames[0];
        float curMin = 99999f;
        for (int i=0; i<supportedRatios.Length; ++i)
        {
            float diff = Mathf.Abs(ratio - supportedRatios[i]);
            if (diff < curMin)
            {
                curMin = diff;
                spriteSplashName = spriteSplashNames[i];
            }
        }
        Sprite retVal = Resources.Load<Sprite>("AppleArcadeSplash/" + spriteSplashName);
        Debug.Log("GetAASpriteForRatio returning "+retVal.name);
        return retVal;
    }
    }
