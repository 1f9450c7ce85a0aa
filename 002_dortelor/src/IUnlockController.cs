/// <summary>
/// Checks, attempts, describes and debug-forces unlocks, each keyed by a string id.
/// </summary>
public interface IUnlockController
{
	bool IsUnlocked(string id);
	bool AttemptUnlock(string id);
	string GetDescription(string id);
	void DebugUnlock(string id);
}
