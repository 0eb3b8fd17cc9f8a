/// <summary>
/// Something that takes part in an Interaction, as doer or receiver.
/// </summary>
public interface IInteractable
{
}
