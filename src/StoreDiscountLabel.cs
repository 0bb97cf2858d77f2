/*
 * Sets a write-only discount text. Null hides the whole label object; otherwise the text is shown,
 * with newlines turned into spaces when singleLine is set, so "50%\nOFF" becomes "50% OFF". It
 * also runs in edit mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class StoreDiscountLabel : MonoBehaviour
{
    public UnityEngine.UI.Text bannerLabel;
    public bool singleLine;

    public string discountText
    {
        set
        {
            if (value == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (singleLine)
                {
                    value = value.Replace('\n', ' ');
                }
                bannerLabel.text = value;
            }
        }
    }
}
