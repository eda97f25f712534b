// Stands in for the viewer's SDK: only the trigger flag the scripts read. Not the real SDK.
public class Cardboard
{
	public static Cardboard SDK = new Cardboard();

	/// <summary>
	/// True for the one frame in which the trigger is pulled.
	/// </summary>
	public bool CardboardTriggered;
}
