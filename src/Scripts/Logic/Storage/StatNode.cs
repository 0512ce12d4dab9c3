// A value of one hero stat
public class StatNode {
	public int ID;
	public float Value;
}
