/*
 * Shows a work-day result sheet. Awake checks the serialized references and writes
 * ScenarioHierarchy.lastMiss into the miss-count text. ShowResult picks a rank by comparing that
 * miss count against ascending thresholds. It then fades in the paper and drops the stamp in with
 * a shrinking, fading-in animation. The stamp sound plays once, and the method ends by unlocking
 * an achievement named from ScenarioHierarchy.nextWorkDifficulty.dayIndex and the rank. ColorTween
 * moves the paper and stamp colours together.
 */
using DG.Tweening;
using Sigh;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アドヴェンチャーリザルトオブジェクト
/// </summary>
public class AdvResultObject : MonoBehaviour , IAdvObject
{
    [SerializeField]
    private Image _backImage = null;
    [SerializeField]
    private Image _stumpImage = null;
    [SerializeField]
    private List<Sprite> _rankSpriteList = new List<Sprite>();
    [SerializeField]
    private Text _missCountText = null;
    [SerializeField]
    private AudioClip _stampSE = null;

    [SerializeField]
    private float _paperAlphaTime = 1f;
    [SerializeField]
    private float _stumpAlphaTime = 0.3f;

    private float _depth;
    private RankType _rank = RankType.C;

    public Image backImage { get { return _backImage; } }
    public Image stumpImage { get { return _stumpImage; } }
    public float depth { get { return _depth; } }
    public RankType rank { get { return _rank; } }

    private void Awake()
    {
        if (_backImage == null)
        {
            Debug.LogError("_backImage is not found");
        }
        if (_stumpImage == null)
        {
            Debug.LogError("_stumpImage is not found");
        }
        if (_stampSE == null)
        {
            Debug.LogError("_stampSE is not found");
        }
        if (_missCountText == null)
        {
            Debug.LogError("_missCountText is not found");
        }
        // ShowResult indexes this list with (int)_rank, so it needs exactly one sprite per
        // RankType value.
        if(_rankSpriteList.Count != System.Enum.GetValues(typeof(RankType)).Length)
        {
            Debug.LogError(string.Format("_rankSpriteList size<{0}> must equal RankType size<{1}>", _rankSpriteList.Count, System.Enum.GetValues(typeof(RankType)).Length));
        }

        // The text is filled once, so it shows lastMiss as it was when this object woke.
        _missCountText.text = ScenarioHierarchy.lastMiss.ToString();
    }

    /// <summary>
    /// 色をTweenする処理 
    /// </summary>
    public async UniTask ColorTween(float r,float g,float b,float a,float time)
    {
        Color targetColor = new Color(r,g,b,a);
        // The tween starts from the paper colour only. Each frame writes the same colour to the
        // stamp, so the stamp's own colour is replaced from the first update on.
        await DOTween.To(()=>_backImage.color,color=>
            {
                _backImage.color = color;
                _stumpImage.color = color;
            },targetColor,time)
            .SetEase(Ease.InOutSine)
            .ToAsync();
    }

    /// <summary>
    /// リザルトを表示する
    /// </summary>
    public async UniTask ShowResult(IEnumerable<int> rankConditions)
    {
        // 見逃し数の条件からランクを決める
        _rank = RankType.C;
        // Thresholds are checked in order, and the first one with lastMiss <= value sets the rank
        // to (RankType)index. For example, with {0, 2, 5} and 3 misses, index 2 gives (RankType)2.
        // If no threshold matches, the rank stays C.
        foreach (var item in rankConditions.Select((Value, Index) => new { Value, Index }))
        {
            if (ScenarioHierarchy.lastMiss <= item.Value)
            {
                _rank = (RankType)item.Index;
                break;
            }
        }
        _stumpImage.sprite = _rankSpriteList[(int)_rank];
        // Only alpha is zeroed and RGB is kept, so the stamp is hidden until its fade-in below.
        _stumpImage.color = new Color(_stumpImage.color.r, _stumpImage.color.g, _stumpImage.color.b, 0);

        // 紙表示
        await DOTween.ToAlpha(() => _backImage.color, color => _backImage.color = color, 1, _paperAlphaTime)
            .SetEase(Ease.InOutSine)
            .ToAsync();

        
        // スタンプ表示
        _stumpImage.transform.localScale = new Vector2(3, 3);
        // 同時発火させるためにAwaitさせない
        DOTween.ToAlpha(() => _stumpImage.color, color => _stumpImage.color = color, 1, _stumpAlphaTime)
            .SetEase(Ease.InSine);
        // This flag keeps the stamp sound to one play per ShowResult call.
        bool isSEPlayed = false;
        await _stumpImage.rectTransform.DOScale(Vector3.one, _stumpAlphaTime)
            .SetEase(Ease.OutBack)
            .OnUpdate(() =>
            {
                // The OutBack ease shrinks the scale from 3, overshoots below 1 and settles back.
                // The first frame at or below 1 plays the sound, and the flag stops later frames
                // from playing it again.
                if (isSEPlayed)
                {
                    return;
                }
                // 原寸大になる瞬間に音楽再生
                if (_stumpImage.transform.localScale.x <= 1.0f)
                {
                    isSEPlayed = true;
                    AudioManager.PlaySound(_stampSE).PlayOneShot();
                }                
            })
            .ToAsync();

        // 実績解除
        _UnlockWorkResultAchievement(ScenarioHierarchy.nextWorkDifficulty.dayIndex, _rank);
    }

    /// <summary>
    /// リザルトを表示する
    /// </summary>
    public async UniTask ShowResult(params int[] rankConditions)
    {
        // The cast makes the call pick the IEnumerable overload. Without it, an int[] would bind
        // to this params overload again and recurse.
        await ShowResult((IEnumerable<int>)rankConditions);
    }

    /// <summary>
    /// ワークリザルトの実績解除する
    /// </summary>
    private void _UnlockWorkResultAchievement(int day,RankType rank)
    {
        // ランク実績を解釈
        string rankAchievementName = "Day"+day.ToString()+ "_Work_" + rank.ToString();
        SteamAchievement.AchievementType rankAchievement;
        // The name is built as "Day" + day + "_Work_" + rank. When no AchievementType member has
        // that name, the method logs an error and unlocks nothing.
        if (!System.Enum.TryParse(rankAchievementName, out rankAchievement))
        {
            Debug.LogError("Achievement<" + rankAchievementName + "> is not contains AcievementType");
            return;
        }
        // ランク実績を解放
        SteamAchievement.UnlockAchievement(rankAchievement);
    }
}
