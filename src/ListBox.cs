using UnityEngine;


/// <summary>
/// Receives the list box whose value changed, so one handler can serve several.
/// </summary>
public delegate void ValueChangedMethod(ListBox aListBox);
