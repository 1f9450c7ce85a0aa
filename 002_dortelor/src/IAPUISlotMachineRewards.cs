/// <summary>
/// Marks a store item whose purchase is paid out on the slot machine screen instead of the
/// rewards screen.
/// </summary>
public interface IAPUISlotMachineRewards
{
}
