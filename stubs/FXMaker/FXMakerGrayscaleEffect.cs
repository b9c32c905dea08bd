// Stand-in for FXMaker's FXMakerGrayscaleEffect camera effect: keeps its ramp texture and shader; nothing is drawn.
using UnityEngine;

public class FXMakerGrayscaleEffect : MonoBehaviour
{
    public Texture textureRamp;
    public Shader shader;
}
