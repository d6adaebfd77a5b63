using System;

/// <summary>
/// In Main, row is the first grid index (x) and col the second (y).
/// </summary>
public struct Index {
public int row;
public int col;
 
public Index(int row, int col) {
		this.row = row;
		this.col = col;
	}
}
