/// <summary>
/// Contains additional layout elements which are not provided by unity.
/// </summary>
using UnityEngine;
using System;

public class GUILayoutx {
	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle "List Item" for the underlying skin is used for the entries.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, GUIContent[] list) {
		return SelectionList(selected, list, "List Item", null);
	}
	
	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="elementStyle">The style in the current skin to use for the elements. The default style is "List Item".</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle) {
		return SelectionList(selected, list, elementStyle, null);
	}
	
	public delegate void DoubleClickCallback(int index);

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// The callback will be called if the user double-clicks one of the elements.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="callback">An optional callback which is triggered if the user double clicks an element.</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, GUIContent[] list, DoubleClickCallback callback) {
		return SelectionList(selected, list, "List Item", callback);
	}

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// The callback will be called if the user double-clicks one of the elements.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="elementStyle">The style in the current skin to use for the elements. The default style is "List Item".</param>
	/// <param name="callback">An optional callback which is triggered if the user double clicks an element.</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, GUIContent[] list, GUIStyle elementStyle, DoubleClickCallback callback) {
		for (int i = 0; i < list.Length; i++) {
			Rect p = GUILayoutUtility.GetRect(200, 50);
			bool pointerOver = p.Contains(Event.current.mousePosition);
			if (pointerOver && Event.current.type == EventType.MouseDown && Event.current.clickCount == 1) {
				selected = i;
				Event.current.Use();
			} else if(pointerOver && callback != null && Event.current.type == EventType.MouseDown && Event.current.clickCount == 2) {
				TextFileFinder.flag = true;
				callback(i);
				Event.current.Use();
			} else if (Event.current.type == EventType.Repaint) {
				elementStyle.Draw(p, list[i], pointerOver, false, i == selected, false);
			}
		}
		return selected;
	}

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle "List Item" for the underlying skin is used for the entries.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, string[] list) {
		return SelectionList(selected, list, "List Item", null);
	}

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="elementStyle">The style in the current skin to use for the elements. The default style is "List Item".</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, string[] list, GUIStyle elementStyle) {
		return SelectionList(selected, list, elementStyle, null);
	}

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// The callback will be called if the user double-clicks one of the elements.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="callback">An optional callback which is triggered if the user double clicks an element.</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, string[] list, DoubleClickCallback callback) {
		return SelectionList(selected, list, "List Item", callback);
	}

	/// <summary>
	/// Makes a list with contents specified by the array <paramref name="list"/>With the <paramref name="selected"/> highlighted.
	/// The instance of the GUIStyle <paramref name="elementStyle"/>  for the underlying skin is used for the entries.
	/// The callback will be called if the user double-clicks one of the elements.
	/// </summary>
	/// <param name="selected">Index of selected element (-1 for no selection)</param>
	/// <param name="list">An array of strings containing the items to be displayed in the list</param>
	/// <param name="elementStyle">The style in the current skin to use for the elements. The default style is "List Item".</param>
	/// <param name="callback">An optional callback which is triggered if the user double clicks an element.</param>
	/// <returns>The index of the selected item in the list</returns>
	public static int SelectionList(int selected, string[] list, GUIStyle elementStyle, DoubleClickCallback callback) {
		for (int i = 0; i < list.Length; i++) {
			Rect p = GUILayoutUtility.GetRect(new GUIContent(list[i]), elementStyle);
			bool pointerOver = p.Contains(Event.current.mousePosition);
			if (pointerOver && Event.current.type == EventType.MouseDown && Event.current.clickCount == 1) {
				selected = i;
				Event.current.Use();
			} else if(pointerOver && callback != null && Event.current.type == EventType.MouseDown && Event.current.clickCount == 2) {
				callback(i);
				Event.current.Use();
			} else if (Event.current.type == EventType.Repaint) {
				elementStyle.Draw(p, list[i], pointerOver, false, i == selected, false);
			}
		}
		return selected;
	}

}
