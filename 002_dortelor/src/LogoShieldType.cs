/// <summary>
/// Which side a logo shield belongs to: player, enemy or other.
/// </summary>
public enum LogoShieldType
{
	PLAYER = 0,
	ENEMY = 1,
	OTHER = 2,
}
