/*
 * Declares two helper types for the generator: a list of rectangles in fractions of map size,
 * built by chaining Push, and an edge tuple whose CompareTo compares only the float distance.
 */
using System;
using System.Collections.Generic;


public partial class GBGenerator {

	// Regiones del mapa a bloquear, en coordenadas relativas
	private class CMask : List<UnityEngine.Vector4> {

		public CMask(float fX, float fY, float fW, float fH) {
			Add(new UnityEngine.Vector4(fX, fY, fW, fH));
		}

		public CMask Push(float fX, float fY, float fW, float fH) {
			Add(new UnityEngine.Vector4(fX, fY, fW, fH));
			return this;
		}
	
	}



	public class SEdge: Tuple<int, int, float> {
		public SEdge(int start, int end, float fDist) : base(start, end, fDist) {
		}

		public int CompareTo(SEdge obj) {
			return (Item3.CompareTo(obj.Item3));
		}
	}
}
