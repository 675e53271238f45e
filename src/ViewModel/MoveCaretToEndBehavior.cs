/*
 * Keeps a TextBox caret at the end of its text: after each text change, CaretIndex is set to the
 * text length, so appended text stays in view.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace TELVAREN.BravaFen.Runner.ViewModel
{
    public class MoveCaretToEndBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.AssociatedObject.TextChanged += AssociatedObject_TextChanged;
        }

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            base.AssociatedObject.CaretIndex = base.AssociatedObject.Text.Length;
        }
    }
}
