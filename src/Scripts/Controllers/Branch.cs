using System.Collections.Generic;

// The class tree of a basic class: the basic subclass at level 0, and each class followed by two
// classes of the next level (the n-th class of a level leads to the 2n-th and 2n+1-th of the next)
public class Branch {
	public string Name = string.Empty;
	public int primaryStatID;
	public int secondaryStatID;
	private List<SubClass> Classes = new List<SubClass>();

	public void AddClass(SubClass c) {
		Classes.Add(c);
	}

	public SubClass GetClass(int id) {
		return Classes.Find(c => c.ID == id);
	}

	public SubClass getBasicSubClass() {
		return Classes.Find(c => c.ClassLevel == 0);
	}

	private List<SubClass> Level(int level) {
		return Classes.FindAll(c => c.ClassLevel == level);
	}

	// The index-th (0 or 1) class that follows class_id; isMax when class_id is of the last level
	public SubClass GetNextClass(int class_id, int index, out bool isMax) {
		SubClass current = class_id == 0 ? getBasicSubClass() : GetClass(class_id);
		isMax = true;
		if (current == null) {
			return null;
		}
		List<SubClass> next = Level(current.ClassLevel + 1);
		if (next.Count == 0) {
			return null;
		}
		isMax = false;
		int position = Level(current.ClassLevel).IndexOf(current) * 2 + index;
		return position < next.Count ? next[position] : null;
	}
}
