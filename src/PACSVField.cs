/*
 * Turns a CSV star catalogue into child PAStarFields. It reads the header row to find the RA, Dec,
 * Mag and ColorIndex columns. Each data row becomes a unit direction and a colour whose alpha
 * comes from magnitude. The stars are then split into groups of at most 16250, one child
 * GameObject per group, each given its data through SetData before its own Start builds the mesh.
 */
using UnityEngine;
using System.Collections.Generic;
using PA;
using System.Globalization;
using System;

/// <summary>
/// Loads and constructs a CSV star field. Uses PAStarField to render the star
/// field.
/// </summary>
public class PACSVField {
	
	/// <summary>
	/// Loads a CSV star catalog file and constructs a PAStarField
	/// using the star data from the catalog. Returns an array of
	/// PAStarField instances since one must be created per 16250
	/// points.
	/// </summary>
	/// <param name="csvString">CSV data.</param>
	/// <param name="parent">A parent transform.</param>
	public static PAStarField[] CreateStarFieldsFromData(string csvString, float contrast, Transform parent) {
		string[,] grid = CSVReader.SplitCsvGrid(csvString);
		
		//search values, row major
		int colorInd = -1;
		int XInd = -1;
		int YInd = -1;
		int magInd = -1;
		// Column indices come from exact header matches in row 0; a repeated name keeps its last
		// column.
		for (int z=0; z<grid.GetLength(0); z++) {
			if (grid[z, 0] == "RA") {
				XInd = z;
				continue;
			}
			if (grid[z, 0] == "Dec") {
				YInd = z;
				continue;
			}
			if (grid[z, 0] == "Mag") {
				magInd = z;
				continue;
			}
			if (grid[z, 0] == "ColorIndex") {
				colorInd = z;
				continue;
			}
		}
		// All four columns are required; otherwise no fields are made and null is returned.
		if (XInd == -1 || YInd == -1 || magInd == -1 || colorInd == -1) {
			Debug.LogError("CSV was not properly formatted");
			return null;
		}
		
		Gradient grad = GetColorIndexGradient();
		
		int startInd = 1;
		// The last row index is the extra null row from SplitCsvGrid; the null check below skips
		// it and any row without an RA value.
		int endInd = grid.GetLength(1) - 1;
		List<Vector3> pointData = new List<Vector3>();
		List<Color> colorData = new List<Color>();
		NumberStyles floatNS = NumberStyles.Number; // for using float.Parse
		for (int x=startInd; x<=endInd; x++) {
			if (grid[XInd, x] == null) {
				continue;
			}
			// Gets the ascension and declination, forcing reverse readings because of their unit weirdness;
			float RA = -float.Parse(grid[XInd, x], floatNS, CultureInfo.InvariantCulture);
			// RA is in hours: with the sign flip, RA 6 gives a yaw of -90 degrees. Both angles
			// rotate the forward vector, so every position has length 1.
			float Dec = -float.Parse(grid[YInd, x], floatNS, CultureInfo.InvariantCulture);
			// The star rotations:
			pointData.Add(Quaternion.Euler(Dec, (RA / 24f)*360f, 0f) * Vector3.forward);
			// Get the color
			float val = 0.5f;
			// A colour index that is missing, empty or contains a space counts as missing and uses
			// the gradient's middle, 0.5.
			bool noColor = string.IsNullOrEmpty(grid[colorInd, x]) || grid[colorInd, x].Contains(" ");
			if (!noColor) {
				val = float.Parse(grid[colorInd, x], floatNS, CultureInfo.InvariantCulture);
				// Maps colour indices from -0.33 to 1.64 onto 0 to 1. For example, 0.65 gives 0.98
				// / 1.97, about 0.497.
				val = Mathf.Clamp01((val + 0.33f) / 1.97f);
			}
			Color col = grad.Evaluate(val);
			// This overwrites the gradient's alpha with brightness: (1 - mag / 15) raised to the
			// contrast. Magnitude 0 gives 1, and magnitude 6 with contrast 3 gives 0.6 cubed,
			// 0.216.
			col.a = Mathf.Pow(1f - float.Parse(grid[magInd, x], floatNS, CultureInfo.InvariantCulture)/15f, contrast);
			colorData.Add(col);
		}
		
		int stars = pointData.Count;
		int maxStars = 16250;
		// Rounds up: 40000 stars give fields of 16250, 16250 and 7500. No stars gives an empty
		// array.
		int fieldCount = stars / maxStars;
		if (stars / (float)maxStars > fieldCount) {
			fieldCount++;
		}
		PAStarField[] fields = new PAStarField[fieldCount];
		for (int i=0; i<fieldCount; i++) {
			int index = i * maxStars;
			// Only the last field can hold fewer than maxStars.
			int countInField = Mathf.Min(pointData.Count - i*(maxStars), maxStars);
			PAStarField field = new GameObject("PAStarField"+i.ToString()).AddComponent<PAStarField>();
			field.transform.parent = parent;
			// Parenting and SetData both happen before the child's Start, which builds from these
			// arrays.
			field.SetData(pointData.GetRange(index, countInField).ToArray(), colorData.GetRange(index, countInField).ToArray());
			fields[i] = field;
		}
		return fields;
	}
	
	/// <summary>
	/// Gets the color index gradient.
	/// </summary>
	private static Gradient GetColorIndexGradient() {
		// Seven fixed colour keys spread over 0 to 1. Only the colours matter, because the caller
		// replaces alpha.
		Gradient grad = new Gradient();
		GradientColorKey[] colorKeys = new GradientColorKey[7];
		colorKeys[0].time = 0.0f;
	    colorKeys[0].color = new Color(0.6078f, 0.6902f, 1f);
	    colorKeys[1].time = 0.0812f;
	    colorKeys[1].color = new Color(0.6666f, 0.749f, 1f);
	    colorKeys[2].time = 0.2436f;
	    colorKeys[2].color = new Color(0.7922f, 0.8431f, 1f);
	    colorKeys[3].time = 0.3908f;
	    colorKeys[3].color = new Color(0.9725f, 0.9686f, 1f);
	    colorKeys[4].time = 0.5126f;
	    colorKeys[4].color = new Color(1f, 0.9569f, 0.9176f);
	    colorKeys[5].time = 0.7512f;
	    colorKeys[5].color = new Color(0.6078f, 0.8235f, 0.6313f);
	    colorKeys[6].time = 1.0f;
	    colorKeys[6].color = new Color(0.6078f, 0.8f, 0.4353f);
		grad.colorKeys = colorKeys;
		return grad;
	}
}
