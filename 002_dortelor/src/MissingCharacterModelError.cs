/// <summary>
/// Payload-free event that TransactionManager answers with a network error dialog.
/// </summary>
public class MissingCharacterModelError : EventManager.BaseEvent
{
    public MissingCharacterModelError()
    {
        
    }
}
