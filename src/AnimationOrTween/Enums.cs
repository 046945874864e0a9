using UnityEngine;


namespace AnimationOrTween
{
	/// <summary>
	/// Event trigger conditions.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Tween playback direction.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are signed so a direction can multiply a step: -1 reverses, 1 plays forward.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// What to do if the target game object is currently disabled.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}

	/// <summary>
	/// What to do with the target game object after the tween has finished.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Mirrors Direction's values, so a finished direction can be compared directly to decide
		/// whether to disable.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}

//types de bilies d√©j√† d√©finis, j'ai eu la flemme de mettre la rederence √† chaque
public enum TypeBille
		{
			/// <summary>
			/// Values are explicit from 0 to 6; code storing or indexing by these integers depends
			/// on them staying fixed.
			/// </summary>
			CLASSIQUE_3 = 0, CLASSIQUE_5 = 1, CLASSIQUE_7 = 2, CLASSIQUE_LOT = 3, BOMBE = 4, RETARDEMENT = 5, DESTRUCTRICE = 6
		};





///<summary>
/// What to perform on the selected item(s)
///   all     -  Performs all animation types at once to the selected item(s).
///   Move    -  Translates the selected item(s) over time. Can animate "local" or "world" position.
///   Rotate  -  Rotates the selected item(s) over time.
///   Scale   -  Scales the selected item(s) over time.
///   Shake   -  Shakes the selected item(s) at its present location.
///  			This uses "shake position", but will not change the position of the item over time.
///  			Arguements using "position" will still work.
/// </summary>
public enum iTweenFSMType{
	/// <summary>
	/// Order gives each value its integer; adding or reordering entries shifts values that saved
	/// state may hold.
	/// </summary>
	all,
	move,
	rotate,
	scale,
	shake,
	position,
	value,
	look
};
