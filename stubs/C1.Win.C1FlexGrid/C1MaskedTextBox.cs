// Stand-in for the grid library's masked text box, built on Windows Forms' MaskedTextBox, which
// does the masking; PlaceHolder is its prompt character.
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    public class C1MaskedTextBox : MaskedTextBox
    {
        public char PlaceHolder
        {
            get { return PromptChar; }
            set { PromptChar = value; }
        }
    }
}
