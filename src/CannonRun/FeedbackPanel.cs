/*
 * Opens the device mail client with a prefilled mailto link, carrying the player's typed feedback
 * or an empty body.
 */
using UnityEngine;
using TMPro;

namespace CannonRun
{
    public class FeedbackPanel : MonoBehaviour
    {
        #region Public Variables

        public TMP_InputField TextInput;

        #endregion

        #region Public Methods

        public void SendEmail()
        {
            var email = "feedback@studio.example";
            var subject = System.Uri.EscapeDataString("Feedback Juicy Jelly Barrel Blast");
            // Null input text becomes an empty body, and the subject and body are URL-escaped so
            // spaces and symbols survive in the mailto query.
            var body = System.Uri.EscapeDataString(TextInput.text ?? string.Empty);
            
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        public void SendMailWithoutText()
        {
            var email = "feedback@studio.example";
            var subject = System.Uri.EscapeDataString("Feedback Juicy Jelly Barrel Blast");
            var body = string.Empty;

            // Only the subject is filled here; the body parameter is empty.
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        #endregion
    }
}
