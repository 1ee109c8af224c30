/*
 * Unity component holding an Image and a Button that runs commands chosen by name with string
 * arguments. ExecuteFunction sends "FadeColor" to a parse of five floats and a colour tween on the
 * image, and "Dispose" to destroying the GameObject. The _isDisposed flag is shared by Dispose and
 * OnDestroy, so Dispose requests Destroy at most once.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sigh;

public class TyranoButtonObject : MonoBehaviour, IStringFunctionExecutable, IDisposable
{

    [SerializeField]
    Image _image;

    [SerializeField]
    Button _button;

    public Button button { get { return _button; } }

    public Image image { get { return _image; } }

    /// <summary>
    /// Set by either Dispose or OnDestroy; once true, Dispose does nothing.
    /// </summary>
    bool _isDisposed = false;

    void Awake()
    {
        // Missing references are only logged, so the component still starts with them unset.
        if(_image == null)
        {
            Debug.LogError("_image is not found");
        }
        
        if(_button == null)
        {
            Debug.LogError("_button is not found");
        }

    }


    void OnDestroy()
    {
        // Covers destruction by other means, so a later Dispose call does not call Destroy again.
        _isDisposed = true;
    }

    public void ExecuteFunction(List<string> argments, string functionName)
    {
        //数値
        float fNewR = 0.0f;
        float fNewG = 0.0f;
        float fNewB = 0.0f;
        float fNewA = 0.0f;
        float fNewTime = 0.0f;

        //生の値取得用
        string strNewR = string.Empty;
        string strNewG = string.Empty;
        string strNewB = string.Empty;
        string strNewA = string.Empty;
        string strNewTime = string.Empty;

        switch(functionName)
        {
            case "FadeColor":
                // At least five arguments are needed (r, g, b, a, time), and any extra are
                // ignored; for example ["1","0","0","0.5","2"] fades to half-transparent red over
                // two seconds.
                if(argments.Count < 5)
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数の数が足りません");
                    return;
                }
                fNewR = 0;
                fNewG = 0;
                fNewB = 0;
                fNewA = 0;
                fNewTime = 0;

                strNewR = argments[0];
                strNewG = argments[1];
                strNewB = argments[2];
                strNewA = argments[3];
                strNewTime = argments[4];


                // Parsing uses the invariant culture, so a dot is always the decimal mark; a value
                // that fails is logged and left at 0, and the fade still runs.
                if(!float.TryParse(strNewR, NumberStyles.Float, CultureInfo.InvariantCulture, out fNewR))
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数1<" + strNewR + ">は数字ではありません");
                }

                if(!float.TryParse(strNewG, NumberStyles.Float, CultureInfo.InvariantCulture, out fNewG))
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数2<" + strNewG + ">は数字ではありません");
                }

                if(!float.TryParse(strNewB, NumberStyles.Float, CultureInfo.InvariantCulture, out fNewB))
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数3<" + strNewB + ">は数字ではありません");
                }


                if(!float.TryParse(strNewA, NumberStyles.Float, CultureInfo.InvariantCulture, out fNewA))
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数4<" + strNewA + ">は数字ではありません");
                }

                if(!float.TryParse(strNewTime, NumberStyles.Float, CultureInfo.InvariantCulture, out fNewTime))
                {
                    Debug.LogError("[SpriteViewer.FadeColor] 引数5<" + strNewTime + ">は数字ではありません");
                }

                FadeColor(fNewR,fNewG,fNewB,fNewA,fNewTime);
                break;
            
            // Returns straight after disposing, so nothing else runs against the destroyed object.
            case "Dispose":
                Dispose();
                return;

            default:
                Debug.LogError("[AudioPlayer] 関数<" + functionName + ">");
                break;
        }

    }


    public void Dispose()
    {
        if(_isDisposed)
        {
            return;
        }
        _isDisposed = true;
        Destroy(gameObject);
    }


    /// <summary>
    /// 指定した色へフェードする
    /// </summary>
    public void FadeColor(float r,float g,float b ,float a, float time)
    {
        // Tweens from the image's current colour to the target, reading and writing _image.color
        // at each step, with sine ease-in-out over time seconds.
        DOTween.To(() => _image.color,(Color color) => _image.color = color , new Color(r,g,b,a), time).SetEase(Ease.InOutSine).AddTo(this);
    }
}
