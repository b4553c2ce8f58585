namespace Privetec.ZenneRel.Gui.Setup.Steps;

/// <summary>
/// A wizard page. Validate copies the page's choices to the wizard and returns false to keep the
/// wizard on the page.
/// </summary>
internal interface IWizardStepPanel
{
    bool Validate();
}
