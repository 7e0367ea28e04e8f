using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace DRARITEC.Crafties.UI
{
    /// <summary>
    /// Age check shown before a purchase or a link leaves the game: a sum a small child cannot
    /// work out, answered in a field. It closes itself once the answer is right and then raises
    /// AgeConfirmed.
    /// </summary>
    public class ParentControlPopup : WindowPopup
    {
        public event Action<ParentControlPopup> AgeConfirmed;

        [SerializeField]
        private UILabel _questionLabel;

        [SerializeField]
        private UIInput _answerInput;

        private int _answer;

        public override void Show()
        {
            base.Show();
            AskQuestion();
        }

        /// <summary>
        /// Called by the confirm button. A wrong answer asks a new question.
        /// </summary>
        public void ConfirmAge()
        {
            if (_answerInput.value.Trim() != _answer.ToString())
            {
                AskQuestion();
                return;
            }
            UiController.HideCurrentPopup();
            if (AgeConfirmed != null)
            {
                AgeConfirmed(this);
            }
        }

        /// <summary>
        /// Two numbers from 10 to 49, drawn anew each time; the answer field is emptied.
        /// </summary>
        private void AskQuestion()
        {
            int first = Random.Range(10, 50);
            int second = Random.Range(10, 50);
            _answer = first + second;
            _questionLabel.text = first + " + " + second + " = ?";
            _answerInput.value = string.Empty;
        }
    }
}
