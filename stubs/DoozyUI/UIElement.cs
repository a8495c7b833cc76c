// Working replacement for DoozyUI's UIElement (DoozyUI): a named piece of UI that UIManager shows
// and hides by name (its object activated or deactivated).
using System;
using UnityEngine;

namespace DoozyUI
{
    [Serializable]
    public class ElementNameReference
    {
        public string elementName = string.Empty;
    }

    public class UIElement : MonoBehaviour
    {
        public ElementNameReference elementNameReference = new ElementNameReference();

        /// <summary>The name UIManager.ShowUiElement / HideUiElement look for.</summary>
        public string elementName
        {
            get { return elementNameReference.elementName; }
            set { elementNameReference.elementName = value; }
        }
    }
}
