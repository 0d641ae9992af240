/*
 * Draws a full-screen texture whose alpha moves toward 0 or 1 on each GUI pass, fading the screen
 * in or out.
 */
using UnityEngine;



public class Fading : MonoBehaviour {
    public Texture2D fadeOutTexture;    // 整个屏幕的屏幕覆盖.
    public float fadeSpeed = 0.3f;      // 淡入淡出的速度.

    private int drawDepth = -1000;  // Texture的顺序. 低的在高的上面.
    private float alpha = 1.0f;     // 贴图当前的alpha值.
    private int fadeDir = -1;       // 淡入淡出的方向; -1代表淡入.

    /// <summary>
    /// With fadeSpeed 0.3, alpha crosses the full range in about 3.3 seconds of accumulated
    /// deltaTime, and the texture is still drawn at alpha 0.
    /// </summary>
    void OnGUI()
    {
        // 淡入: 平滑的从1变到0.
        alpha += fadeDir * fadeSpeed * Time.deltaTime;
        // 限制0 - 1代表alpha的正确范围.
        alpha = Mathf.Clamp01(alpha);

        // 设置颜色alpha值为当前计算出来的alpha值.
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
        // 让当前的GUI显示在其他的GUI上面.
        GUI.depth = drawDepth;
        // 在运行时，把当前的alpha值画到整个屏幕上.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);

    }

    // 供其他的函数调用，参数为淡入(-1)还是淡出(1)
    public float BeginFade(int direction)
    {
        fadeDir = direction;
        return (fadeSpeed);  // 返回淡入淡出的速度.
    }

    void OnLevelWasLoaded()
    {
        // Each scene load starts a fade-in from whatever alpha the texture currently has.
        BeginFade(-1);
    }
}
