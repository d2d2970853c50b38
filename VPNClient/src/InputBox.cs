namespace VPNClient
{
    /// <summary>
    /// How an input dialog such as YoyoForm was closed.
    /// </summary>
    public enum InputBoxResult
    {
        OK,
        Cancel
    }

    /// <summary>
    /// One field of an input dialog: its label, its starting text and whether it hides what is typed.
    /// </summary>
    public class InputBoxItem
    {
        public string Label { get; set; }
        public string Text { get; set; } = "";
        public bool IsPassword { get; set; }

        public InputBoxItem(string label, bool isPassword)
        {
            Label = label;
            IsPassword = isPassword;
        }
    }
}
