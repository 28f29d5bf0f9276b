using UnityEngine;


/// <summary>
/// Receives the list box whose value changed, so one handler can serve several.
/// </summary>
public delegate void ValueChangedMethod(ListBox aListBox);

/// <summary>
/// A list of text rows with one selected row (-1 for none).
/// </summary>
public class ListBox : MonoBehaviour
{
	public ValueChangedMethod onValueChanged;
	public string[] options = new string[0];
	private int m_selectedIndex = -1;

	/// <summary>
	/// New options clear the selection.
	/// </summary>
	public void SetOptions(string[] newOptions)
	{
		options = newOptions;
		m_selectedIndex = -1;
	}

	public int GetSelectedIndex()
	{
		return m_selectedIndex;
	}

	public void SetSelectedIndex(int index)
	{
		if( index == m_selectedIndex ) {
			return;
		}
		m_selectedIndex = index;
		if( onValueChanged != null ) {
			onValueChanged( this );
		}
	}
}
