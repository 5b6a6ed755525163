/// <summary>
/// A Dialog subclass with no members of its own; all its behavior is inherited.
/// </summary>
public class InviteDialog : Dialog
{
}
