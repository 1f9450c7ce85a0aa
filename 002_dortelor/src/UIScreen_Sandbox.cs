/// <summary>
/// The developers' start screen (the sandbox scene): goes straight to a quick match.
/// </summary>
public class UIScreen_Sandbox : UIScreen
{
	public void GoToQuickMatch()
	{
		ScreenManager.Instance.ShowScreen<UIScreen_PreMatchFlow>("Default_In", "Default_Out", preMatch => preMatch.Setup(new UIScreen_PreMatchFlow.SetupParams()));
	}
}
