namespace Privetec.ZenneRel.Gui.Setup;

/// <summary>
/// The dark palette and fonts of the ZenneRel GUI programs, with helpers that give the wizard's
/// controls that look. Each helper returns the control it was given.
/// </summary>
internal static class Theme
{
    public static readonly Color BgDark = Color.FromArgb(22, 27, 34);
    public static readonly Color BgInput = Color.FromArgb(15, 17, 21);
    public static readonly Color FgPrimary = Color.FromArgb(201, 206, 214);
    public static readonly Color FgMuted = Color.FromArgb(139, 145, 153);
    public static readonly Color Accent = Color.FromArgb(198, 40, 40);
    public static readonly Color Success = Color.FromArgb(76, 175, 80);
    public static readonly Color Error = Color.FromArgb(239, 83, 80);

    public static readonly Font Regular = new("Segoe UI", 9);
    public static readonly Font Bold = new("Segoe UI", 9, FontStyle.Bold);
    public static readonly Font Header = new("Segoe UI", 13, FontStyle.Bold);

    /// <summary>
    /// Dim labels carry explanations in the muted colour.
    /// </summary>
    public static Label StyleLabel(Label label, bool dim = false)
    {
        label.ForeColor = dim ? FgMuted : FgPrimary;
        label.Font = Regular;
        return label;
    }

    public static TextBox StyleTextBox(TextBox textBox)
    {
        textBox.BackColor = BgInput;
        textBox.ForeColor = FgPrimary;
        textBox.BorderStyle = BorderStyle.FixedSingle;
        textBox.Font = Regular;
        return textBox;
    }

    /// <summary>
    /// A primary button is the red accent one, as the main action of the other GUI programs.
    /// </summary>
    public static Button StyleButton(Button button, bool primary = false)
    {
        button.FlatStyle = FlatStyle.Flat;
        button.BackColor = primary ? Accent : BgDark;
        button.ForeColor = primary ? Color.White : FgPrimary;
        button.Font = Regular;
        return button;
    }
}
