/// <summary>
/// Ending runs any set end callback, then clears the stored reference.
/// </summary>
public class Cover_Effect : Effect
{
	public override void Effect_End()
	{
		if (end_callback != null)
		{
			end_callback();
			end_callback = null;
		}
	}
}
