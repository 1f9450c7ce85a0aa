// Stand-in for the Facebook SDK: the answer of an SDK call, its text and error (null when none).
public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}
