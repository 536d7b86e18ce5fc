namespace TelneRa.Controls
{
    public partial class ucMain : DSkin.Controls.DSkinUserControl
    {
        public ucMain()
        {
            InitializeComponent();
        }
    }
}
