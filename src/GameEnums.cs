/// <summary>
/// Groups the ModelShader enum, whose two modes are numbered from one.
/// </summary>
public class GameEnums{
	public enum ModelShader{
		OriginalDiffuse = 1,
		TransparentDiffuse = 2
	}
}
