using System;
using UnityEngine;

namespace Prison {

public class DiamondSquare {

	public static float[] Generate(int size, System.Random rgen) {
		return Generate(size, rgen, 400, 2);
	}

	/// <summary>
	/// size is expected to be 2^n + 1. Example: size 5 gives chunkSize 4, then 2, and stops at 1;
	/// with hardness 2, range goes 400, 200.
	/// </summary>
	public static float[] Generate(int size, System.Random rgen, float range, float hardness) {

		//Generates terrain values using the diamond square algorithm.
		//All of the parameters expect positive values. The random range
		//is divided by hardness after every pass.

		float[] texture = new float[size * size];
		int chunkSize = size - 1; //Size of the shape

		// Corners start at 128, the middle of the 0..255 range that ComputeColor clamps to.
		texture[size * 0 + 0] = 128;				//Top-left
		texture[size * 0 + (size - 1)] = 128;		//Top-right
		texture[size * (size - 1) + 0] = 128;		//Bottom-left
		texture[size * (size - 1) + (size - 1)] = 128;	//Bottom-right
		
		while(chunkSize > 1)
		{			
			//Square step: generate color values for mid-points using average of four corners + random range. 
			for(int i = 0; i < size - 1; i += chunkSize) {
				for(int j = 0; j < size - 1; j += chunkSize) {
					Point point = new Point(i + chunkSize / 2, j + chunkSize / 2);
					ComputeColor(point, new Point[] {
						new Point(i, j),				//Bottom-left
						new Point(i + chunkSize, j),		//Bottom-right
						new Point(i, j + chunkSize),		//Top-left
						new Point(i + chunkSize, j + chunkSize)}, range, ref texture, size, rgen);	//Top-right
				}
			}
			
			//Diamond step: generate midpoints in the edges
			for(int i = 0; i < size - 1; i += chunkSize) {
				for(int j = 0; j < size - 1; j += chunkSize) {
					
					//Top
					int half = chunkSize / 2;
					Point top = new Point(i + half, j);
					ComputeColor(top, new Point[] {
						new Point(top.X - half, top.Y),		//Left
						new Point(top.X, top.Y - half),		//Bottom
						new Point(top.X + half, top.Y),		//Right
						new Point(top.X, top.Y + half)}, range, ref texture, size, rgen);	//Top
					
					//Left
					Point left = new Point(i, j + half);
					ComputeColor(left, new Point[] {
						new Point(left.X - half, left.Y),	//Left
						new Point(left.X, left.Y - half),	//Bottom
						new Point(left.X + half, left.Y),	//Right
						new Point(left.X, left.Y + half)	//Top
					}, range, ref texture, size, rgen);
				}
			}
			
			//Lower the range
			range /= hardness;
			chunkSize /= 2;
		}

		return texture;
	}

	private static void ComputeColor(Point center, Point[] points, float range, ref float[] map, int size, System.Random rgen) {
		float average = 0f;
		
		for(int i = 0; i < 4; i++) {
			//X:
			if(points[i].X < 0)
				points[i].X += (size - 1);
			else if(points[i].X >= size)
				points[i].X -= (size - 1);
			
			//Y:
			if(points[i].Y < 0)
				points[i].Y += (size - 1);
			else if(points[i].Y >= size)
				points[i].Y -= (size - 1);
			
			average += map[size * points[i].Y + points[i].X];
		}
		
		average /= 4f;
		// Adds uniform noise in [-range/2, range/2).
		average += ((float)rgen.NextDouble() * range) - (range / 2f);
		average = Mathf.Clamp(average, 0f, 255f);


		map[size * center.Y + center.X] = average;

		//Edge cases
		//Just copy
		if(center.X == 0)
			map[size * center.Y + (size - 1)] = average;
		else if(center.X == size - 1)
			map[size * center.Y] = average;

		if(center.Y == 0)
			map[size * (size - 1) + center.X] = average;
		else if(center.Y == size - 1)
			map[size * (0) + center.X] = average;
	}
}
}
