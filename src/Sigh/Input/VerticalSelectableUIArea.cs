/*
 * Drives button-based selection over a vertical list of SelectableUIElement items, reading Rewired
 * player 0. Awake turns each configured button into a press stream and feeds the presses into two
 * subjects. The subjects route to up/down moves within the list, to left/right hand-off to
 * neighbouring areas, and to accept and cancel. A non-null _selectTarget marks the area as
 * focused: Focus selects the first item, Unfocus clears the target, and moves and accept return
 * early while it is null.
 */
namespace Sigh.Input
{
	using UnityEngine;
	using UnityEngine.UI;

	using UniRx;

	using Rewired;

	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Sigh.Input.Model;

	public class VerticalSelectableUIArea : MonoBehaviour
	{
		#region necessories
		public SelectableUIElement selectTarget
		{
			get => this._selectTarget;
		}

		public float activePriority
		{
			get => this._activePriority;
		}
		#endregion

		#region unity methods

		/// <summary>
		/// With _onLoadActivate set, the first item is highlighted in Start, once every element's
		/// Awake has hidden its selector.
		/// </summary>
		private void Start()
		{
			if (this._onLoadActivate)
			{
				// Null means there is no previous area to unfocus.
				this.Focus(null);
			}
		}

		private void Awake()
		{
			// The player is fetched before subscribing, because the subscribe helper returns early
			// when it is null.
			this._rewiredPlayer = Rewired.ReInput.players.GetPlayer(0);

			this._SubscribeRewiredPlayerButtonEvents();

			// AddTo ties each subscription to this component, so it is disposed when the component
			// is destroyed.
			this._directionInputSubject
				.Subscribe(this._OnInputDirection)
				.AddTo(this);
			// One bool subject carries both keys: true means accept and false means cancel, and
			// the two filters split them again.
			this._acceptCancelInputSubject
				.Where(accept => accept)
				.Subscribe(_ => this._OnInputAccept())
				.AddTo(this);
			this._acceptCancelInputSubject
				.Where(accept => !accept)
				.Subscribe(_ => this._OnInputCancel())
				.AddTo(this);
		}
		#endregion

		#region public methods

		/// <summary>
		/// The named previous area loses its highlight, then this area selects its first item.
		/// Passing this area itself clears its target and reselects item 0.
		/// </summary>
		public void Focus(VerticalSelectableUIArea lastSelectableArea)
		{
			if (lastSelectableArea != null)
			{
				lastSelectableArea.Unfocus();
			}
			// An empty list leaves _selectTarget unchanged.
			if (this._selectableUIList.Count == 0)
			{
				return;
			}
			this.Select(this._selectableUIList.First());
		}

		public void Unfocus()
		{
			if (this._selectTarget)
			{
				this._selectTarget.OnSelect(false);
			}
			this._selectTarget = null;
		}

		/// <summary>
		/// Index form used by _SelectMove; the valid range is 0 to Count-1.
		/// </summary>
		public void Select(int targetIndex)
		{
			if (targetIndex < 0 || targetIndex >= this._selectableUIList.Count)
			{
				throw new ArgumentOutOfRangeException($"targetIndex: {targetIndex} is out of range");
			}
			this.Select(this._selectableUIList[targetIndex]);
		}

		/// <summary>
		/// Takes any element, including null or one not in the list. Null only clears the
		/// highlight.
		/// </summary>
		public void Select(SelectableUIElement target)
		{
			if (this._selectTarget)
			{
				this._selectTarget.OnSelect(false);
			}
			this._selectTarget = target;

			if (this._selectTarget)
			{
				Debug.Log($"Focus {this._selectTarget.gameObject.name}");
				this._selectTarget.OnSelect(true);
			}
		}
		#endregion

		#region private methods

		private void _OnInputDirection(FourDirectionInputType inputType)
		{
			switch (inputType)
			{
				case FourDirectionInputType.Up:
					// Up steps to the previous index and Down to the next; Left and Right hand
					// focus sideways.
					this._SelectMove(-1);
					break;

				case FourDirectionInputType.Left:
					this._MoveLeftSelectableUIArea();
					break;

				case FourDirectionInputType.Down:
					this._SelectMove(1);
					break;

				case FourDirectionInputType.Right:
					this._MoveRightSelectableUIArea();
					break;
			}
		}

		private void _OnInputAccept()
		{
			if (this._selectTarget == null)
			{
				return;
			}

			if(this._selectTarget.selectableUIModel == null)
			{
				return;
			}
			// Passes this area so the element's model can unfocus it when it focuses another area.
			this._selectTarget.selectableUIModel.Select(this);
		}

		private void _OnInputCancel()
		{
			if(this._cancelSetting == null)
			{
				return;
			}
			if(this._cancelSetting.cancelEvent == null)
			{
				return;
			}
			// The cancel action runs first, then focus moves to the area of the configured
			// element, if any.
			this._cancelSetting.cancelEvent.Invoke();
			this._cancelSetting.CanceledFocus(this);
		}

		private void _SelectMove(int moveCount)
		{
			if (this._selectTarget == null)
			{
				return;
			}
			var count = this._selectableUIList.Count;
			if (count == 0)
			{
				return;
			}

			var currentIndex = this._selectableUIList.IndexOf(this._selectTarget);
			// Logging does not stop the move. From -1, Down lands on 0 and Up wraps to the last
			// item.
			if(currentIndex == -1)
			{
				Debug.LogError($"_selectTarget is not managed in SelectableUIArea");
			}
			var nextIndex = currentIndex + moveCount;

			// With 3 items, Up from 0 gives -1 and wraps to 2, and Down from 2 gives 3 and wraps
			// to 0. The wrap only handles steps of ±1.
			if(nextIndex < 0)
			{
				nextIndex = this._selectableUIList.Count - 1;
			}
			if(nextIndex >= this._selectableUIList.Count)
			{
				nextIndex = 0;
			}
			// With a single item, the wrap lands back on the current index, so nothing is
			// reselected.
			if(nextIndex == currentIndex)
			{
				return;
			}
			this.Select(nextIndex);
		}

		private void _MoveLeftSelectableUIArea()
		{
			if (this._leftSelectableArea == null)
			{
				return;
			}
			// The neighbour selects its own first item, so the row position is not carried over.
			this._leftSelectableArea.Focus(this);
		}

		private void _MoveRightSelectableUIArea()
		{
			if (this._rightSelectableArea == null)
			{
				return;
			}
			this._rightSelectableArea.Focus(this);
		}

		private void _SubscribeRewiredPlayerButtonEvents()
		{
			// Without a setting or a player, this area gets no button input, though Focus and
			// Select still work when called directly.
			if (this._inputSetting == null)
			{
				return;
			}

			if (this._rewiredPlayer == null)
			{
				return;
			}
			foreach (FourDirectionInputType directionType in Enum.GetValues(typeof(FourDirectionInputType)))
			{
				var directionKey = this._inputSetting.fourDirectionInputSetting.GetKey(directionType);
				this._ToGetButtonObservable(directionKey)
					.Where(push => push)
					.Subscribe(push => this._directionInputSubject.OnNext(directionType))
					.AddTo(this);
			}

			this._ToGetButtonObservable(this._inputSetting.acceptCancelInputSetting.acceptKey)
				.Where(push => push)
				.Subscribe(push => this._acceptCancelInputSubject.OnNext(true))
				.AddTo(this);

			this._ToGetButtonObservable(this._inputSetting.acceptCancelInputSetting.cancelKey)
				.Where(push => push)
				.Subscribe(push => this._acceptCancelInputSubject.OnNext(false))
				.AddTo(this);
		}

		private IObservable<bool> _ToGetButtonObservable(string key)
		{
			// Polls GetButton once per frame and emits only when the value differs from the last
			// poll, starting with the first polled value.
			return this._rewiredPlayer.ObserveEveryValueChanged(player => player.GetButton(key));
		}

		#endregion

		#region inner

		[Serializable]
		private class _OnCancelSetting
		{
			public InvokeTargetModel cancelEvent
			{
				get => this._cancelEvent;
			}

			public SelectableUIElement afterCancelFocus
			{
				get => this._afterCancelFocus;
			}

			/// <summary>
			/// Finds the area on the element's own object or a parent and focuses it, which
			/// unfocuses the current area. It then replaces that area's default first-item
			/// selection with the element.
			/// </summary>
			public void CanceledFocus(VerticalSelectableUIArea current)
			{
				if (!this.afterCancelFocus)
				{
					return;
				}
				var nextArea = this.afterCancelFocus.GetComponentInParent<VerticalSelectableUIArea>();
				if (nextArea == null)
				{
					return;
				}
				nextArea.Focus(current);
				nextArea.Select(this.afterCancelFocus);
			}

			[SerializeField]
			private InvokeTargetModel _cancelEvent = null;
			[SerializeField]
			private SelectableUIElement _afterCancelFocus = null;
		}
		#endregion

		#region variable

		/// <summary>
		/// List order defines up/down navigation, and index 0 is where Focus lands.
		/// </summary>
		[SerializeField]
		private List<SelectableUIElement> _selectableUIList = new List<SelectableUIElement>();

		[SerializeField]
		private SelectableUIAreaInputSetting _inputSetting = null;
		[SerializeField]
		private bool _onLoadActivate = false;
		[SerializeField]
		private float _activePriority = 0f;
		[SerializeField]
		private _OnCancelSetting _cancelSetting = new _OnCancelSetting();

		[SerializeField]
		private VerticalSelectableUIArea _leftSelectableArea = null;
		[SerializeField]
		private VerticalSelectableUIArea _rightSelectableArea = null;

		private readonly Subject<FourDirectionInputType> _directionInputSubject = new Subject<FourDirectionInputType>();
		private readonly Subject<bool> _acceptCancelInputSubject = new Subject<bool>();

		/// <summary>
		/// Null means this area is not focused.
		/// </summary>
		private SelectableUIElement _selectTarget = null;
		private Rewired.Player _rewiredPlayer = null;
		#endregion
	}
}
