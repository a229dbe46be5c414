/// <summary>
/// Holds four integer fields and formats them as one comma-separated line.
/// </summary>
public class Guide {
	public int id;
	public int num;
	public int start;
	public int success;
		
	public Guide(){}
	
	public override string ToString(){
		// Concatenating onto null yields "1,2,3,4," for values 1-4, trailing comma included.
		string s=null;
		s+=id+",";
		s+=num+",";
		s+=start+",";
		s+=success+",";
		return s;
	}
}
