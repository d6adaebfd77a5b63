/*
 * Pairs an integer column x and row y for one grid cell.
 */
using System;

public struct Index {
public int x;
public int y;
 
public Index(int x, int y) {
		this.x = x;
		this.y = y;
	}
}
