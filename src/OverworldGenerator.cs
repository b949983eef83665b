/*
 * Scatters rectangular boxes over a width-by-height grid, stamping each into the row-major field
 * array with its own id from 1 up, where 0 means empty. generate places a 5x5 box at the center
 * and then asks tryPlaceAround for randomly sized neighbours of the current anchor box. Each new
 * box joins a queue, and when no neighbour fits, the next queued box becomes the anchor. setBox
 * both marks the grid and records the box in boxes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OverworldGenerator {
	
	public int width;
	public int height;
	public int[] field;
	public List<Box> boxes = new List<Box>();

	public OverworldGenerator(int width, int height) {
		this.width = width;
		this.height = height;

		field = new int[width*height];
		for(int i=0; i<field.Length; i++) {
			field[i] = 0;
		}
	}

	public void generate(int count, int minsize, int maxsize, int gap) {
		int id = 1;
		Queue<Box> queue = new Queue<Box>();
		Box box = new Box(width/2,height/2,5,5);
		setBox(box, id);
		queue.Enqueue(box);
		id++;

		// Stops once count boxes exist, or earlier when a failed placement finds the queue empty.
		while(id <= count && box != null) {
			Box newBox = tryPlaceAround(box, gap,
					Random.Range(minsize, maxsize+1),
					Random.Range(minsize, maxsize+1),
					id);
			if(newBox != null) {
				id++;
				queue.Enqueue(newBox);
			}
			else {
				if(queue.Count == 0) {
					return;
				}
				box = queue.Dequeue();
			}
		}
	}

	private Box tryPlaceAround(Box last, int gap, int w, int h, int id) {
		List<Box> poss = new List<Box>();

		// Candidates lie exactly gap cells above or below the anchor and share at least one column
		// with it; e.g. anchor width 5 and w 3 give x from anchor.x-2 to anchor.x+3.
		for(int i=-w+1; i<last.width-1; i++) {
			int x = i+last.x;
			int y1 = last.y-h-gap;
			int y2 = last.y+last.height+gap;
			if(!Overlap(x,y1,w,h,gap)) {
				poss.Add(new Box(x,y1,w,h));
			}
			if(!Overlap(x,y2,w,h,gap)) {
				poss.Add(new Box(x,y2,w,h));
			}
		}
		for(int i=-h+1; i<last.height-1; i++) {
			int y = i+last.y;
			int x1 = last.x-w-gap;
			int x2 = last.x+last.width+gap;
			if(!Overlap(x1,y,w,h,gap)) {
				poss.Add(new Box(x1,y,w,h));
			}
			if(!Overlap(x2,y,w,h,gap)) {
				poss.Add(new Box(x2,y,w,h));
			}
		}
		if(poss.Count != 0) {
			Box box = poss[Random.Range(0,poss.Count)];
			setBox(box, id);
			return box;
		}
		return null;
	}

	/// <summary>
	/// Rejects a box whose gap margin leaves the grid or whose box grown by gap touches any nonzero
	/// cell; a candidate's margin stops one cell short of its anchor, so the anchor never blocks
	/// it.
	/// </summary>
	private bool Overlap(int x, int y, int width, int height, int gap) {
		if(x-gap < 0 || x+width+gap > this.width ||
				y-gap < 0 || y+height+gap > this.height) {
			return true;
		}
		for(int xx=-gap; xx<width+gap; xx++) {
			for(int yy=-gap; yy<height+gap; yy++) {
				if(x+xx >= 0 && x+xx < this.width &&
						y+yy >= 0 && y+yy < this.height) {
					if(field[x+xx+(y+yy)*this.width] != 0) {
						return true;
					}
				}
			}
		}
		return false;
	}
	
	private void setBox(Box b, int id) {
		for(int x=0; x<b.width; x++) {
			for(int y=0; y<b.height; y++) {
				field[b.x+x + (b.y+y)*width] = id;
			}
		}
		boxes.Add(b);
	}
}
