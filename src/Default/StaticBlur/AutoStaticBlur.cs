/*
 * Captures the screen once when enabled or on request, runs it through the blur material, and
 * shows the result in a RawImage as a static backdrop. At the end of the frame the screen is
 * copied into a temporary Texture2D. The copy goes through shader pass 0 and then passes 1 and 2
 * per iteration into a screen-sized RenderTexture, and is then destroyed. Each frame the image
 * alpha follows an optional CanvasGroup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Default.StaticBlur
{
    public class AutoStaticBlur : MonoBehaviour
    {
        [SerializeField] private Shader blurShader;
        [SerializeField] private RawImage rawImage;

        [Range(0, 2)] [SerializeField] int downsample = 1;
        [Range(0, 10)] [SerializeField] float blurSize = 4.5f;
        [Range(1, 4)] [SerializeField] int blurIterations = 2;

        private Material blurMaterial;
        private RenderTexture renderTexture;
        private Color currentColor;

        private CanvasGroup canvasGroup;
        bool initialized = false;

        /// <summary>
        /// Runs once, lazily from the capture coroutine. The render target is sized to the screen
        /// at that moment and reused by later captures.
        /// </summary>
        void Init()
        {
            if (initialized)
            {
                return;
            }

            if (rawImage == null)
            {
                rawImage = GetComponent<RawImage>();
                if (rawImage == null)
                {
                    rawImage = gameObject.AddComponent<RawImage>();
                }
            }

            currentColor = rawImage.color;
            canvasGroup = GetComponent<CanvasGroup>();
            renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
            renderTexture.Create();
            if (blurMaterial == null)
            {
                blurMaterial = new Material(blurShader);
            }

            initialized = true;
        }

        void OnEnable()
        {
            StartCoroutine(GetTexture());
        }

        [ContextMenu("Use Blur")]
        public void UseBlur()
        {
            StartCoroutine(GetTexture());
        }

        public void RenderImage(Texture2D source, RenderTexture destination)
        {
            // Offsets shrink with the downsample factor: downsample 1 gives widthMod 0.5, so
            // blurSize 4.5 becomes 2.25.
            float widthMod = 1.0f / (1.0f * (1 << downsample));

            blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));
            source.filterMode = FilterMode.Bilinear;

            // Each downsample step halves both dimensions, so 1920x1080 at downsample 1 becomes
            // 960x540.
            int rtW = source.width >> downsample;
            int rtH = source.height >> downsample;

            // downsample
            RenderTexture rt = RenderTexture.GetTemporary(rtW, rtH, 0);
            rt.filterMode = FilterMode.Bilinear;
            Graphics.Blit(source, rt, blurMaterial, 0);

            for (int i = 0; i < blurIterations; i++)
            {
                // Each iteration widens the offset by one more, so the second pass uses 3.25
                // instead of 2.25.
                float iterationOffs = (i * 1.0f);
                blurMaterial.SetVector("_Parameter",
                    new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));

                RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(rt, rt2, blurMaterial, 1);
                // Each intermediate texture is released as soon as the next one holds its result,
                // so only one temporary is kept between passes.
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;

                rt2 = RenderTexture.GetTemporary(rtW, rtH, 1);
                rt2.filterMode = FilterMode.Bilinear;
                Graphics.Blit(rt, rt2, blurMaterial, 2);
                RenderTexture.ReleaseTemporary(rt);
                rt = rt2;
            }

            Graphics.Blit(rt, destination);

            RenderTexture.ReleaseTemporary(rt);
        }

        IEnumerator GetTexture()
        {
            // Waiting for the end of the frame makes ReadPixels copy the fully rendered frame.
            yield return new WaitForEndOfFrame();
            Init();
            Texture2D blur = new Texture2D(Mathf.RoundToInt(Screen.width), Mathf.RoundToInt(Screen.height),
                TextureFormat.RGB24, false);
            blur.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            blur.Apply();
            RenderImage(blur, renderTexture);
            Destroy(blur);
            rawImage.texture = renderTexture;
        }

        void LateUpdate()
        {
            if (canvasGroup != null)
            {
                // Only alpha is taken from the CanvasGroup; RGB keeps the color read in Init.
                currentColor.a = canvasGroup.alpha;
                rawImage.color = currentColor;
            }
        }
    }
}
