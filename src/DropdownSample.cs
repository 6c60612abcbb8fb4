/*
 * On a button click, writes the selected indices of both dropdowns into the text, or shows an
 * error message when the placeholder dropdown has no selection.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{

    [SerializeField]
    private TextMeshProUGUI text;

    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;

    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        if (dropdownWithPlaceholder.value > -1)
        { // if user has selected a dropdown option
            // For example, indices 2 and 0 display "Selected values:" followed by "2 - 0" on the
            // next line.
            text.text = "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value;
        }
        else
        {
            text.text = "Error: Please make a selection";
        }
    }

}
