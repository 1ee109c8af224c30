/*
 * Swaps the Animator's controller whenever the scenario language changes, using the list entry
 * whose index equals the language's numeric value. Start subscribes to the language stream for
 * this component's lifetime, then replaces the fallback with the list's first entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

[RequireComponent(typeof(Animator))]
public class AnimationLocalization : MonoBehaviour
{
    [SerializeField] RuntimeAnimatorController _animatorController;
    [SerializeField] List<RuntimeAnimatorController> _animatorControllerList = new List<RuntimeAnimatorController>();

    private Animator _animator;


    /// <summary>
    /// Sets the animator controller per language.
    /// </summary>
    private void Start() 
    {
        _animator = GetComponent<Animator>();
        if(!_animator) Debug.LogError("_animator is not found");

        ScenarioHierarchy.langageTypeRp
        .Subscribe(_OnChangeLangageType)
        .AddTo(this);

        _animatorController = _animatorControllerList.FirstOrDefault();
    }

    private void _OnChangeLangageType(LanguageType langageType)
    {
        int intLangage = (int)langageType;

        RuntimeAnimatorController runtimeAnimatorController = null;

        // An out-of-range value or an empty slot uses the fallback; e.g. with three entries, value
        // 3 or a null entry at 1 both fall back.
        if(intLangage < 0 || intLangage >= _animatorControllerList.Count || _animatorControllerList[intLangage] == null)
        {
            runtimeAnimatorController = _animatorController;
        }
        else
        {
            runtimeAnimatorController = _animatorControllerList[intLangage];
        }

        _animator.runtimeAnimatorController = runtimeAnimatorController;
    }
}
