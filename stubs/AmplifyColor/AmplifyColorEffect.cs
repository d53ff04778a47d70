// Stand-in for Amplify Color (global namespace): the camera colour-grading component keeps its LUT; nothing is rendered.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
    public Texture LutTexture;
}

public class AmplifyColorEffect : AmplifyColorBase
{
}
