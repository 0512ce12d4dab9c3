// Quest points limit from a player level on
public class PointLimit {
	public int Level;
	public int Limit;
}
