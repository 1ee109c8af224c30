/*
 * Fits a 1080 by 1920 portrait layout, at 200 pixels per unit, to any screen through an
 * orthographic camera.
 */
using UnityEngine;
using UniRx;

public class StableAspect : MonoBehaviour
{
    private float width = 1080f;
    private float height = 1920f;
    private float pixelPerUnit = 200f;

    private Camera cam = null;

    private void Awake()
    {
        float currentAspect = (float)Screen.height / (float)Screen.width;
        float targetAspect = height / width;
        cam = GetComponent<Camera>();
        cam.orthographicSize = height / 2 / pixelPerUnit;

        // On a 1920 by 1080 screen, scale is 1080/3413, about 0.32, so the view becomes a centred
        // column. A taller screen keeps the full viewport and enlarges orthographicSize from 4.8
        // instead.
        if (targetAspect > currentAspect)
        {
            float rateInHeight = height / Screen.height;
            float heightInWidth = Screen.width * rateInHeight;
            float scale = width / heightInWidth;
            cam.rect = new Rect((1 - scale) / 2, 0, scale, 1);
        }
        else
        {
            float scale = currentAspect / targetAspect;
            cam.orthographicSize *= scale;
            cam.rect = new Rect(0, 0, 1, 1);
        }

    }
}
