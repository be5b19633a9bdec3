/// <summary>
/// An enum of three named choices: none, toStore and cancel.
/// </summary>
public enum ConfirmOption
{
    none,
    toStore,
    cancel
}
