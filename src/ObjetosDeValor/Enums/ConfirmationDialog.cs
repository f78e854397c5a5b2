/*
 * Names the choices for a confirmation dialog: its button sets, its icon, and the answer it
 * returns, where Cancel is the default zero value.
 */
namespace MelveRex.ObjetosDeValor.Enums
{
    public enum ConfirmationButtons
    {
        YesNo,
        OkCancel,
        DeleteCancel,
        SaveCancel,
        ConfirmCancel,
        OkOnly
    }

    public enum ConfirmationIcon
    {
        None,
        Question,
        Warning,
        Error,
        Success,
        Info
    }

    public enum ConfirmationResult
    {
        Cancel,
        Yes,
        No
    }
}
