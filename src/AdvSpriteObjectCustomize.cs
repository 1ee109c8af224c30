/*
 * Registers sprite commands on the executer and keeps every created sprite object in a map keyed
 * by its script name. Create finds a sprite asset by name, instantiates the prefab under a shared
 * parent and registers the instance, replacing any earlier one with that name. The other commands
 * look the name up, log an error if it is missing, and then tween, recolour, reorder or destroy
 * the object. Entries leave the map through the destroy commands, through the executer's first end
 * notification, or when the object is destroyed elsewhere, which a per-instance destroy
 * subscription catches.
 */
using UnityEngine;
using System.Globalization;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UniRx.Async;
using Sigh;
using System;
using System.Collections.Generic;

public class AdvSpriteObjectCustomize : MonoBehaviour, IAdvCustomize
{
    #region setting.
    [SerializeField]
    private AdvExecuter _executer = null;

    [SerializeField]
    private AdvRegistryCustomize _registry = null;

    // sprite用資源.
    [SerializeField]
    private List<Sprite> _spriteList = new List<Sprite>();

    // spriteObject用親オブジェクト.
    [SerializeField]
    private Transform _objectParent = null;

    // sprite用prefab.
    [SerializeField]
    private AdvSpriteObject _spriteObjectPrefab = null;
    #endregion


    // Sprite管理.
    private Dictionary<string, AdvSpriteObject> _spriteObjectInstanceMap = new Dictionary<string, AdvSpriteObject>();



    #region initializer.
    // 破棄を通知するやつ.
    private CompositeDisposable _disposables { get; } = new CompositeDisposable();



    // 初期化.
    void Awake()
    {
        if (_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }

        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        if (_objectParent == null)
        {
            Debug.LogError("_objectParent is not valid");
        }

        // command登録.
        _executer.commandMap["Sprite.Create"] = _CreateCommand;
        // Indexer assignment replaces any handler already under the same key; every key here
        // carries the Sprite. prefix, so these do not collide with the Result commands.
        _executer.commandMap["Sprite.TweenScale"] = _TweenScaleCommand;
        _executer.commandMap["Sprite.TweenColor"] = _ColorTweenCommand;
        _executer.commandMap["Sprite.SetColor"] = _SetColorCommand;
        _executer.commandMap["Sprite.SetAlpha"] = _SetAlphaCommand;
        _executer.commandMap["Sprite.Destroy"] = _DestroyCommand;
        _executer.commandMap["Sprite.Layer"] = _LayerCommand;
        _executer.commandMap["Sprite.DestroyAll"] = _DestroyAllCommand;

        // Declared first so the lambda can dispose its own subscription; the cleanup runs on the
        // first end notification only.
        IDisposable disposable = null;
        disposable = _executer.onEndAsObservable.Subscribe(_ =>
        {
            foreach (var instance in _spriteObjectInstanceMap)
            {
                Destroy(instance.Value.gameObject);
            }

            _spriteObjectInstanceMap.Clear();

            disposable.Dispose();
        });

        // Also added to the composite so OnDestroy releases it if the end notification never
        // comes.
        _disposables.Add(disposable);
    }

    void OnDestroy()
    {
        _disposables.Dispose();
    }
    #endregion


    #region command.
    /// <summary>
    /// Ignores its arguments and has no await, so it finishes before returning.
    /// </summary>
    private async UniTask _DestroyAllCommand(ICustomEventArgs arg)
    {
        // Unity defers Destroy to the end of the frame, so each object's destroy callback from
        // Create fires after the map is cleared and finds no entry to remove.
        foreach (var sprite in _spriteObjectInstanceMap)
        {
            Destroy(sprite.Value.gameObject);
        }

        _spriteObjectInstanceMap.Clear();
    }
    
    private async UniTask _LayerCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are name and layer; the layer becomes the sibling index under the shared
        // parent, which sets UI draw order with later siblings drawn on top.
        if (args.Count < 2) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string objectName = args[0];

        string strLayer = args[1];
        float layer = 0.0f;
        // Parsed as a float and floored, so "2.7" gives index 2; a value that fails to parse is
        // logged and left at 0, which moves the object to the first sibling slot.
        if (!float.TryParse(strLayer, NumberStyles.Float, CultureInfo.InvariantCulture, out layer))
        {
            Debug.LogError("layer<" + strLayer + "> is not number");
        }

        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("spriteObject<" + objectName + "> is not exist");
            return;
        }

        // layer変更.
        _spriteObjectInstanceMap[objectName].transform.SetSiblingIndex(Mathf.FloorToInt(layer));
    }
    
    private async UniTask _TweenScaleCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are name, uniform scale, duration and an optional DOTween ease name; Linear
        // applies only when the fourth argument is absent.
        if (args.Count < 3) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数.
        string objectName = args[0]; // オブジェクト名.
        string strScale = args[1];  // スケール.
        string strDuration = args[2];  // 時間.
        Ease ease = Ease.Linear;
        if (args.Count > 3)
        {
            string strEase = args[3];        // seasing.
            // An unknown ease name is logged, and TryParse then leaves ease at the enum's zero
            // value rather than Linear.
            if (!Enum.TryParse(strEase, out ease))
            {
                Debug.LogError("ease<" + strEase + "> is not vald");
            }
        }
        
        float scale = 1.0f;
        // Failed scale or duration parses are logged and read as 0, so a bad scale tweens the
        // object toward zero size.
        if (!float.TryParse(strScale, NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
        {
            Debug.LogError("scale<" + strScale + "> is not number");
        }
        
        float duration = 0.0f;
        if (!float.TryParse(strDuration, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError("duration<" + strDuration + "> is not number");
        }

        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("textArea<" + objectName + "> is not exist");
            return;
        }
        
        // DOScale sets x, y and z to the same value, and the command completes only after the
        // tween does.
        await _spriteObjectInstanceMap[objectName]
            .transform
            .DOScale(scale, duration)
            .SetEase(ease)
            .ToAsync();
    }

    private async UniTask _CreateCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are name, sprite asset name, then position values from index 2 onward, which
        // the registry turns into a local position.
        if (args.Count < 3) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string objectName = args[0];
        string spriteName = args[1];

        // spriteが見つからない.
        var sprite = _spriteList.Find(m => m.name == spriteName);
        // Find returns the first asset in the serialized list whose name matches exactly; if none
        // does, nothing is instantiated and no entry changes.
        if (sprite == null)
        {
            Debug.LogError("sprite<" + spriteName + "> is not found");
            return;
        }

        // 名前以外.
        var pos = _registry.ArgsToPosition(args, 2);

        // The new object is created and placed before any old one with this name is destroyed, so
        // a replaced sprite and its successor coexist until the end of the frame.
        var obj = Instantiate(_spriteObjectPrefab, _objectParent);
        obj.image.sprite = sprite;
        obj.transform.localPosition = pos;

        // 既に存在したら今あるものを削除する.
        if (_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Destroy(_spriteObjectInstanceMap[objectName].gameObject);
        }

        // The map now points at the new instance; the old one's pending destroy callback must not
        // remove this entry.
        _spriteObjectInstanceMap[objectName] = obj;



        // 削除されたら管理から消す. A newer sprite under the same name keeps its entry.
        obj.OnDestroyAsObservable()
           .Subscribe(_ =>
           {
               // Creating "A" twice destroys the first "A", and its callback then finds the second
               // instance in the map and leaves the entry alone.
               if (_spriteObjectInstanceMap.TryGetValue(objectName, out var current) && current == obj)
               {
                   _spriteObjectInstanceMap.Remove(objectName);
               }
           });
    }
    
    private async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are name, red, green, blue, alpha and duration, all parsed with the invariant
        // culture; a failed part is logged and read as 0 while the command carries on.
        if (args.Count < 6) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数取得:init.
        float r = 0.0f;
        float g = 0.0f;
        float b = 0.0f;
        float a = 0.0f;
        float duration = 1.0f;
        
        // 引数取得:get.
        string objectName = args[0];
        string strRed = args[1];
        string strGreen = args[2];
        string strBlue = args[3];
        string strAlpha = args[4];
        string strDuration = args[5];
        
        if (!float.TryParse(strRed, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError("引数1<" + strRed + ">は数字ではありません");
        }
        
        if (!float.TryParse(strGreen, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError("引数2<" + strGreen + ">は数字ではありません");
        }
        
        if (!float.TryParse(strBlue, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError("引数3<" + strBlue + ">は数字ではありません");
        }
        
        if (!float.TryParse(strAlpha, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError("引数4<" + strAlpha + ">は数字ではありません");
        }
        
        if (!float.TryParse(strDuration, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError("引数5<" + strDuration + ">は数字ではありません");
        }

        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("chara<" + objectName + "> is not exist");
            return;
        }

        // The command completes when the object's colour tween does.
        await _spriteObjectInstanceMap[objectName].ColorTween(r, g, b, a, duration);
    }
    
    private async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Sets the image colour at once from the name and four colour parts, with the same parsing
        // and zero fallback as the tween.
        if (args.Count < 5) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数取得:init.
        float red = 0.0f;
        float green = 0.0f;
        float blue = 0.0f;
        float alpha = 0.0f;
        
        // 引数取得:get.
        string objectName = args[0];
        string strRed = args[1];
        string strGreen = args[2];
        string strBlue = args[3];
        string strAlpha = args[4];    
        
        if (!float.TryParse(strRed, NumberStyles.Float, CultureInfo.InvariantCulture, out red))
        {
            Debug.LogError("引数1<" + strRed + ">は数字ではありません");
        }
        
        if (!float.TryParse(strGreen, NumberStyles.Float, CultureInfo.InvariantCulture, out green))
        {
            Debug.LogError("引数2<" + strGreen + ">は数字ではありません");
        }
        
        if (!float.TryParse(strBlue, NumberStyles.Float, CultureInfo.InvariantCulture, out blue))
        {
            Debug.LogError("引数3<" + strBlue + ">は数字ではありません");
        }
        
        if (!float.TryParse(strAlpha, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
        {
            Debug.LogError("引数4<" + strAlpha + ">は数字ではありません");
        }
        
        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("chara<" + objectName + "> is not exist");
            return;
        }
        
        // Only the image colour changes; with no await the command finishes before returning.
        _spriteObjectInstanceMap[objectName].image.color = new Color(red, green, blue, alpha);
    }
    
    private async UniTask _SetAlphaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Changes alpha alone: the current red, green and blue are read back and kept, so SetColor
        // 1,0,0,1 followed by SetAlpha 0.5 gives 1,0,0,0.5.
        if (args.Count < 2) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数取得:init.
        float alpha = 0.0f;
        
        // 引数取得:get.
        string objectName = args[0];
        string strAlpha = args[1];
        
        if (!float.TryParse(strAlpha, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
        {
            Debug.LogError("引数2<" + strAlpha + ">は数字ではありません");
        }
        
        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("chara<" + objectName + "> is not exist");
            return;
        }
        
        var spriteObject = _spriteObjectInstanceMap[objectName];

        Color color = spriteObject.image.color;
        spriteObject.image.color = new Color(color.r, color.g, color.b, alpha);
    }

    private async UniTask _DestroyCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Needs only the name; a missing name is logged and nothing is destroyed.
        if (args.Count < 1) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string objectName = args[0];

        // 存在してなかったらerror.
        if (!_spriteObjectInstanceMap.ContainsKey(objectName))
        {
            Debug.LogError("chara<" + objectName + "> is not exist");
            return;
        }

        Destroy(_spriteObjectInstanceMap[objectName].gameObject);
        // The entry is removed at once because Destroy is deferred; when the object's destroy
        // callback fires later, the entry is already gone and nothing else is removed.
        _spriteObjectInstanceMap.Remove(objectName);
    }
    #endregion
}
