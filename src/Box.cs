/// <summary>
/// Plain holder for an integer rectangle given by its x and y position, width and height.
/// </summary>
public class Box
{
	public int x;
	public int y;
	public int width;
	public int height;

	public Box (int x, int y, int width, int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}
}
