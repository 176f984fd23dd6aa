/*
 * Keeps a shared table of hatch patterns keyed by name, where each pattern is a name, a
 * description and a list of HatchLine families; the static constructor fills the table once,
 * before any use of the class. Callers look a pattern up in Patterns, copy it with the copy
 * constructor, and can then resize the copy with Scale, which passes the factor to every line.
 * Thumbnail turns a named pattern into a small picture: it hatches a w by h rectangle through
 * EntityHatch, wraps the resulting segments as line entities and paints them with a GDI+ painter.
 * ToCodeString writes a pattern out as text built from its name, its description and each line's
 * own code string. AutoScale picks a scale factor by comparing the pattern's rough extents with a
 * target box.
 */
using System;
using System.Collections.Generic;
using DALVEREX.Genamo;

namespace DALVEREX.DORROTRA.CAD
{
	/// <summary>
	/// Instances are mutable: the fields are public and Scale changes the lines in place, so an
	/// object stored in Patterns is shared by every caller that reads it without copying it first.
	/// </summary>
	public class HatchPattern
	{
		/// <summary>
		/// Dictionary of the standard ISO and DXF hatch patterns
		/// </summary>
		public static Dictionary<string, HatchPattern> Patterns = new Dictionary<string, HatchPattern>();

		/// <summary>
		/// Name of the hatch pattern
		/// </summary>
		public string Name = ad.ajm.dkb();

		/// <summary>
		/// Description of the hatch pattern
		/// </summary>
		public string Description = ad.ajm.dkb();

		/// <summary>
		/// List of lines and parameters for the pattern
		/// </summary>
		public List<HatchLine> Lines = new List<HatchLine>();

		/// <summary>
		/// Constructor
		/// </summary>
		public HatchPattern()
		{
		}

		#region Initialize the dictionary of patterns

		/// <summary>
		/// Runs once, after the Patterns field initializer has created the empty dictionary and
		/// before the first instance is created or any other static member is used, so readers of
		/// Patterns always see the whole table. Each block below repeats the same steps: get a
		/// name, build a pattern with that name and a description, add its line families in order,
		/// then store it under the name.
		/// </summary>
		static HatchPattern()
		{
			// The name goes into a local because it is used twice, as the pattern's Name and as
			// its dictionary key, so the two always agree.
			string text = ad.ajm.qcr();

			// The description comes from a separate call, and nothing here checks it or the name
			// for null or for duplicates.
			HatchPattern hPattern = new HatchPattern(text, ad.ajm.rgx());

			// This pattern has a single family made of five numbers. Later calls pass seven, nine
			// or eleven numbers, so HatchLine accepts a variable-length tail after the first five.
			hPattern.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 0.125));

			// The indexer assigns rather than adds, so if a later block produced the same name it
			// would silently replace this entry instead of throwing, as Dictionary.Add would.
			Patterns[text] = hPattern;

			// Thumbnail calls ad.ajm.rgy() again as its fallback key and reads it with the
			// throwing indexer, so this entry must stay registered under that same name.
			string text2 = ad.ajm.rgy();

			HatchPattern hPattern2 = new HatchPattern(text2, ad.ajm.rgz());

			// This family and the next share every argument except the first, which is 0 here and
			// 90 below, so both directions get the same spacing and the same two-value tail.
			hPattern2.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.985, 5.08, -1.905));

			hPattern2.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 6.985, 5.08, -1.905));

			Patterns[text2] = hPattern2;

			string text3 = ad.ajm.rha();

			HatchPattern hPattern3 = new HatchPattern(text3, ad.ajm.rhb());

			hPattern3.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text3] = hPattern3;

			string text4 = ad.ajm.rhc();

			HatchPattern hPattern4 = new HatchPattern(text4, ad.ajm.rhd());

			hPattern4.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 9.525));

			// This family is identical to the one above except for the second value, 4.49013, so
			// it repeats the first family shifted by that amount.
			hPattern4.Lines.Add(new HatchLine(45.0, 4.49013, 0.0, 0.0, 9.525));

			Patterns[text4] = hPattern4;

			string text5 = ad.ajm.rhe();

			HatchPattern hPattern5 = new HatchPattern(text5, ad.ajm.rhf());

			hPattern5.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 6.35));

			// Unlike the plain family above, this one has a two-value tail (3.175, -1.5875), so
			// the pattern mixes a plain family with a broken one.
			hPattern5.Lines.Add(new HatchLine(45.0, 4.49013, 0.0, 0.0, 6.35, 3.175, -1.5875));

			Patterns[text5] = hPattern5;

			string text6 = ad.ajm.rhg();

			HatchPattern hPattern6 = new HatchPattern(text6, ad.ajm.rhh());

			// The four families step the second value by 4.49013 each time (0, 4.49013, 8.98026,
			// 13.4704), giving evenly spaced copies that all share the fifth value of 19.05.
			hPattern6.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 19.05));

			hPattern6.Lines.Add(new HatchLine(45.0, 4.49013, 0.0, 0.0, 19.05));

			hPattern6.Lines.Add(new HatchLine(45.0, 8.98026, 0.0, 0.0, 19.05));

			hPattern6.Lines.Add(new HatchLine(45.0, 13.4704, 0.0, 0.0, 19.05));

			Patterns[text6] = hPattern6;

			string text7 = ad.ajm.rhi();

			HatchPattern hPattern7 = new HatchPattern(text7, ad.ajm.rhj());

			hPattern7.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 6.35));

			// The tail holds four values, one of them 0.0, which makes nine numbers in all. The
			// zero is passed to HatchLine as is.
			hPattern7.Lines.Add(new HatchLine(45.0, 4.49013, 0.0, 0.0, 6.35, 7.9375, -1.5875, 0.0, -1.5875));

			Patterns[text7] = hPattern7;

			string text8 = ad.ajm.rhk();

			HatchPattern hPattern8 = new HatchPattern(text8, ad.ajm.rhl());

			// Here the fourth value is 5.55625, while the plain families above leave it at 0.
			hPattern8.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 5.55625, 3.175, 7.9375, -1.5875, 0.0, -1.5875));

			Patterns[text8] = hPattern8;

			string text9 = ad.ajm.rhm();

			HatchPattern hPattern9 = new HatchPattern(text9, ad.ajm.rhn());

			hPattern9.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 3.175));

			// This family matches the one above except for its first value, 135 instead of 45.
			hPattern9.Lines.Add(new HatchLine(135.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text9] = hPattern9;

			string text10 = ad.ajm.rho();

			HatchPattern hPattern10 = new HatchPattern(text10, ad.ajm.rhp());

			hPattern10.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 3.175));

			// This family pairs with the 45 family above but has its own nonzero fourth value and
			// a two-value tail, so the two families need not match in spacing.
			hPattern10.Lines.Add(new HatchLine(135.0, 0.0, 0.0, 6.35, 3.175, 7.9375, -4.7625));

			Patterns[text10] = hPattern10;

			string text11 = ad.ajm.rhq();

			HatchPattern hPattern11 = new HatchPattern(text11, ad.ajm.rhr());

			hPattern11.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 203.2));

			// All the nonzero values in this family are plus or minus 203.2, and its fifth value
			// matches the 203.2 of the family above.
			hPattern11.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 203.2, 203.2, 203.2, -203.2));

			Patterns[text11] = hPattern11;

			string text12 = ad.ajm.rhs();

			HatchPattern hPattern12 = new HatchPattern(text12, ad.ajm.rht());

			hPattern12.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 203.2, 203.2, 396.875, -9.525));

			// This family repeats the one above, shifted by -203.2 in the second value and by
			// 9.525 in the third.
			hPattern12.Lines.Add(new HatchLine(0.0, -203.2, 9.525, 203.2, 203.2, 396.875, -9.525));

			hPattern12.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 203.2, 203.2, -212.725, 193.675));

			// This family repeats the 90 family above, shifted by -9.525 in the second value, the
			// same size of shift used between the two horizontal families.
			hPattern12.Lines.Add(new HatchLine(90.0, -9.525, 0.0, 203.2, 203.2, -212.725, 193.675));

			Patterns[text12] = hPattern12;

			string text13 = ad.ajm.rhu();

			HatchPattern hPattern13 = new HatchPattern(text13, ad.ajm.rhv());

			hPattern13.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 203.2));

			hPattern13.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 203.2, 101.6, 203.2, -203.2));

			Patterns[text13] = hPattern13;

			string text14 = ad.ajm.rhw();

			HatchPattern hPattern14 = new HatchPattern(text14, ad.ajm.rhx());

			// The eight families of this pattern come in pairs that differ only in their base
			// values. The first four are horizontal with a fifth value of 135.484, and the last
			// four are vertical.
			hPattern14.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 135.484, 193.675, -9.525));

			hPattern14.Lines.Add(new HatchLine(0.0, 0.0, 57.15, 0.0, 135.484, 193.675, -9.525));

			hPattern14.Lines.Add(new HatchLine(0.0, 50.8, 67.7418, 0.0, 135.484, 92.075, -9.525));

			hPattern14.Lines.Add(new HatchLine(0.0, 50.8, 124.892, 0.0, 135.484, 92.075, -9.525));

			hPattern14.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 203.2, 57.15, -78.3336));

			hPattern14.Lines.Add(new HatchLine(90.0, -9.525, 0.0, 0.0, 203.2, 57.15, -78.3336));

			// The last two vertical families use 101.6 as their fifth value, half of the 203.2
			// used by the two before them.
			hPattern14.Lines.Add(new HatchLine(90.0, 50.8, 67.7418, 0.0, 101.6, 57.15, -78.3336));

			hPattern14.Lines.Add(new HatchLine(90.0, 41.275, 67.7418, 0.0, 101.6, 57.15, -78.3336));

			Patterns[text14] = hPattern14;

			string text15 = ad.ajm.rhy();

			HatchPattern hPattern15 = new HatchPattern(text15, ad.ajm.rhz());

			hPattern15.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 67.7418));

			hPattern15.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 67.7418, 101.6, 67.7418, -67.7418));

			Patterns[text15] = hPattern15;

			string text16 = ad.ajm.ria();

			HatchPattern hPattern16 = new HatchPattern(text16, ad.ajm.rib());

			// The thirteen families of this pattern each have their own angle and offsets. The
			// first nine have two-value tails and the last four have six-value tails, in which
			// every other value is 0.0.
			hPattern16.Lines.Add(new HatchLine(50.0, 0.0, 0.0, 104.896, -149.807, 19.05, -209.55));

			hPattern16.Lines.Add(new HatchLine(355.0, 0.0, 0.0, -51.7604, 187.258, 15.24, -167.64));

			hPattern16.Lines.Add(new HatchLine(100.451, 15.182, -1.32825, 145.557, -176.27, 16.19, -178.09));

			hPattern16.Lines.Add(new HatchLine(46.1842, 0.0, 50.8, 157.343, -224.71, 28.575, -314.325));

			hPattern16.Lines.Add(new HatchLine(96.6356, 22.5899, 47.2965, 218.335, -264.405, 24.285, -267.135));

			hPattern16.Lines.Add(new HatchLine(351.184, 0.0, 50.8, 196.679, 280.887, 22.86, -251.46));

			hPattern16.Lines.Add(new HatchLine(21.0, 25.4, 38.1, 104.896, -149.807, 19.05, -209.55));

			hPattern16.Lines.Add(new HatchLine(326.0, 25.4, 38.1, -51.7604, 187.258, 15.24, -167.64));

			hPattern16.Lines.Add(new HatchLine(71.4514, 38.0345, 29.5779, 145.557, -176.27, 16.19, -178.09));

			hPattern16.Lines.Add(new HatchLine(37.5, 0.0, 0.0, 53.9242, 65.2018, 0.0, -165.608, 0.0, -170.18, 0.0, -168.275));

			hPattern16.Lines.Add(new HatchLine(7.5, 0.0, 0.0, 79.3242, 90.6018, 0.0, -97.028, 0.0, -161.798, 0.0, -64.135));

			// The first value here is negative (-32.5) and is passed on as is. No angle is
			// normalised into a positive range in this code.
			hPattern16.Lines.Add(new HatchLine(-32.5, -56.642, 0.0, 117.434, 68.0212, 0.0, -63.5, 0.0, -198.12, 0.0, -262.89));

			hPattern16.Lines.Add(new HatchLine(-42.5, -82.042, 0.0, 92.0344, 118.821, 0.0, -82.55, 0.0, -131.572, 0.0, -186.69));

			Patterns[text16] = hPattern16;

			string text17 = ad.ajm.ric();

			HatchPattern hPattern17 = new HatchPattern(text17, ad.ajm.rid());

			// The second family uses the same 101.6 offsets with the sign of the fifth value
			// flipped, and its base point (71.842, 71.842) lies on the 45 degree line of this
			// first family.
			hPattern17.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 101.6, 101.6, 304.8, -101.6));

			hPattern17.Lines.Add(new HatchLine(135.0, 71.842, 71.842, 101.6, -101.6, 304.8, -101.6));

			Patterns[text17] = hPattern17;

			string text18 = ad.ajm.rie();

			HatchPattern hPattern18 = new HatchPattern(text18, ad.ajm.rif());

			// The seven vertical families step the second value by 50.8, from 0 to 304.8. The
			// seven horizontal families below step the third value by 50.8, from 304.8 to 609.6.
			// All fourteen share 304.8 offsets and the same tail.
			hPattern18.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 50.8, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 101.6, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 152.4, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 203.2, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 254.0, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(90.0, 304.8, 0.0, 304.8, 304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 304.8, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 355.6, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 406.4, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 457.2, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 508.0, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 558.8, 304.8, -304.8, 304.8, -304.8));

			hPattern18.Lines.Add(new HatchLine(0.0, 0.0, 609.6, 304.8, -304.8, 304.8, -304.8));

			Patterns[text18] = hPattern18;

			string text19 = ad.ajm.rig();

			HatchPattern hPattern19 = new HatchPattern(text19, ad.ajm.rih());

			// Each of the three families has a four-value tail, and each family has its own base
			// point and offsets.
			hPattern19.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 55.88, 25.4, 381.0, -50.8, 127.0, -25.4));

			hPattern19.Lines.Add(new HatchLine(0.0, 33.782, 12.7, -25.4, 33.782, 76.2, -8.382, 152.4, -19.05));

			hPattern19.Lines.Add(new HatchLine(0.0, 12.7, 21.59, 132.08, 17.018, 203.2, -35.56, 101.6, -25.4));

			Patterns[text19] = hPattern19;

			string text20 = ad.ajm.rii();

			HatchPattern hPattern20 = new HatchPattern(text20, ad.ajm.rij());

			// The nine families of this pattern share the fourth and fifth values within each
			// direction: 647.7 and 304.8 for the horizontal families, 304.8 and 215.9 for the
			// vertical ones.
			hPattern20.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 647.7, 304.8, 152.4, -127.0, 177.8, -76.2, 228.6, -101.6));

			hPattern20.Lines.Add(new HatchLine(0.0, 152.4, 12.7, 647.7, 304.8, 127.0, -482.6, 101.6, -152.4));

			hPattern20.Lines.Add(new HatchLine(0.0, 457.2, -19.05, 647.7, 304.8, 76.2, -787.4));

			hPattern20.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 304.8, 215.9, 292.1, -927.1));

			hPattern20.Lines.Add(new HatchLine(90.0, 152.4, 0.0, 304.8, 215.9, 285.75, -933.45));

			hPattern20.Lines.Add(new HatchLine(90.0, 279.4, 0.0, 304.8, 215.9, 266.7, -952.5));

			hPattern20.Lines.Add(new HatchLine(90.0, 457.2, -19.05, 304.8, 215.9, 292.1, -927.1));

			hPattern20.Lines.Add(new HatchLine(90.0, 533.4, -19.05, 304.8, 215.9, 292.1, -927.1));

			hPattern20.Lines.Add(new HatchLine(90.0, 762.0, 0.0, 304.8, 215.9, 279.4, -939.8));

			Patterns[text20] = hPattern20;

			string text21 = ad.ajm.rik();

			HatchPattern hPattern21 = new HatchPattern(text21, ad.ajm.ril());

			// These four families follow the same layout as the last four of an earlier pattern
			// (angles 37.5, 7.5, -32.5 and -42.5, with six-value tails) but use smaller values.
			hPattern21.Lines.Add(new HatchLine(37.5, 0.0, 0.0, 28.5242, 39.8018, 0.0, -38.608, 0.0, -43.18, 0.0, -41.275));

			hPattern21.Lines.Add(new HatchLine(7.5, 0.0, 0.0, 53.9242, 65.2018, 0.0, -20.828, 0.0, -34.798, 0.0, -13.335));

			hPattern21.Lines.Add(new HatchLine(-32.5, -31.242, 0.0, 66.6344, 42.6212, 0.0, -12.7, 0.0, -45.72, 0.0, -59.69));

			hPattern21.Lines.Add(new HatchLine(-42.5, -31.242, 0.0, 41.2344, 68.0212, 0.0, -6.35, 0.0, -29.972, 0.0, -34.29));

			Patterns[text21] = hPattern21;

			string text22 = ad.ajm.rim();

			HatchPattern hPattern22 = new HatchPattern(text22, ad.ajm.rin());

			// The eight families come in four pairs 6.35 apart in their base value. The pairs
			// alternate between horizontal and vertical, and their tails start with either the
			// negative or the positive value.
			hPattern22.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 25.4));

			hPattern22.Lines.Add(new HatchLine(90.0, 6.35, 0.0, 0.0, 25.4));

			hPattern22.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 25.4, -6.35, 6.35));

			hPattern22.Lines.Add(new HatchLine(0.0, 0.0, 6.35, 0.0, 25.4, -6.35, 6.35));

			hPattern22.Lines.Add(new HatchLine(0.0, 0.0, 12.7, 0.0, 25.4, 6.35, -6.35));

			hPattern22.Lines.Add(new HatchLine(0.0, 0.0, 19.05, 0.0, 25.4, 6.35, -6.35));

			hPattern22.Lines.Add(new HatchLine(90.0, 12.7, 0.0, 0.0, 25.4, 6.35, -6.35));

			hPattern22.Lines.Add(new HatchLine(90.0, 19.05, 0.0, 0.0, 25.4, 6.35, -6.35));

			Patterns[text22] = hPattern22;

			string text23 = ad.ajm.rio();

			HatchPattern hPattern23 = new HatchPattern(text23, ad.ajm.rip());

			hPattern23.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern23.Lines.Add(new HatchLine(0.0, 0.0, 3.175, 0.0, 6.35, 3.175, -1.5875));

			Patterns[text23] = hPattern23;

			string text24 = ad.ajm.riq();

			HatchPattern hPattern24 = new HatchPattern(text24, ad.ajm.rir());

			hPattern24.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern24.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 12.7, 6.35, -6.35));

			hPattern24.Lines.Add(new HatchLine(90.0, 6.35, 0.0, 0.0, 12.7, -6.35, 6.35));

			Patterns[text24] = hPattern24;

			string text25 = ad.ajm.ris();

			HatchPattern hPattern25 = new HatchPattern(text25, ad.ajm.rit());

			// The first family has no tail. Two vertical families follow, 2.54 apart in the second
			// value, and then five horizontal families step the third value by 1.397 (1.397,
			// 2.794, 4.191, 5.588, 6.985).
			hPattern25.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 8.382));

			hPattern25.Lines.Add(new HatchLine(90.0, 22.86, 0.0, 8.382, 12.7, 8.382, -8.382));

			hPattern25.Lines.Add(new HatchLine(90.0, 20.32, 0.0, 8.382, 12.7, 8.382, -8.382));

			hPattern25.Lines.Add(new HatchLine(0.0, 22.86, 1.397, 12.7, 8.382, -22.86, 2.54));

			hPattern25.Lines.Add(new HatchLine(0.0, 22.86, 2.794, 12.7, 8.382, -22.86, 2.54));

			hPattern25.Lines.Add(new HatchLine(0.0, 22.86, 4.191, 12.7, 8.382, -22.86, 2.54));

			hPattern25.Lines.Add(new HatchLine(0.0, 22.86, 5.588, 12.7, 8.382, -22.86, 2.54));

			hPattern25.Lines.Add(new HatchLine(0.0, 22.86, 6.985, 12.7, 8.382, -22.86, 2.54));

			Patterns[text25] = hPattern25;

			string text26 = ad.ajm.riu();

			HatchPattern hPattern26 = new HatchPattern(text26, ad.ajm.riv());

			// The four families differ only in the third value (0, 0.79375, 1.5875, 3.175), and
			// only the last one carries a tail.
			hPattern26.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 4.7625));

			hPattern26.Lines.Add(new HatchLine(0.0, 0.0, 0.79375, 0.0, 4.7625));

			hPattern26.Lines.Add(new HatchLine(0.0, 0.0, 1.5875, 0.0, 4.7625));

			hPattern26.Lines.Add(new HatchLine(0.0, 0.0, 3.175, 0.0, 4.7625, 4.7625, -3.175));

			Patterns[text26] = hPattern26;

			string text27 = ad.ajm.riw();

			HatchPattern hPattern27 = new HatchPattern(text27, ad.ajm.rix());

			hPattern27.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 3.175));

			// The three 135 families step the second value by 0.79375 (1.5875, 2.38125, 3.175) and
			// keep the same third value, offsets and tail.
			hPattern27.Lines.Add(new HatchLine(135.0, 1.5875, -1.5875, 0.0, 8.98026, 4.49013, -4.49013));

			hPattern27.Lines.Add(new HatchLine(135.0, 2.38125, -1.5875, 0.0, 8.98026, 4.49013, -4.49013));

			hPattern27.Lines.Add(new HatchLine(135.0, 3.175, -1.5875, 0.0, 8.98026, 4.49013, -4.49013));

			Patterns[text27] = hPattern27;

			string text28 = ad.ajm.riy();

			HatchPattern hPattern28 = new HatchPattern(text28, ad.ajm.riz());

			hPattern28.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 6.35, 6.35, 3.175, -9.525));

			hPattern28.Lines.Add(new HatchLine(90.0, 1.5875, -1.5875, 6.35, 6.35, 3.175, -9.525));

			Patterns[text28] = hPattern28;

			string text29 = ad.ajm.rja();

			HatchPattern hPattern29 = new HatchPattern(text29, ad.ajm.rjb());

			hPattern29.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 3.175, 3.175, 3.175, -3.175));

			Patterns[text29] = hPattern29;

			string text30 = ad.ajm.rjc();

			HatchPattern hPattern30 = new HatchPattern(text30, ad.ajm.rjd());

			hPattern30.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern30.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 17.9605, 8.98026, -17.9605));

			Patterns[text30] = hPattern30;

			string text31 = ad.ajm.rje();

			HatchPattern hPattern31 = new HatchPattern(text31, ad.ajm.rjf());

			// This single family has a zero-length first tail entry followed by a negative one.
			// The fourth value, 0.79375, is half of the fifth value, 1.5875.
			hPattern31.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.79375, 1.5875, 0.0, -1.5875));

			Patterns[text31] = hPattern31;

			string text32 = ad.ajm.rjg();

			HatchPattern hPattern32 = new HatchPattern(text32, ad.ajm.rjh());

			// The three horizontal families step the third value by 2.38125 (0, 2.38125, 4.7625).
			// The three vertical families below step the second value by 2.38125 (0.79375, 3.175,
			// 5.55625) at a fixed third value of 5.55625.
			hPattern32.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 6.35, 6.35, 6.35, -6.35));

			hPattern32.Lines.Add(new HatchLine(0.0, 0.0, 2.38125, 6.35, 6.35, 6.35, -6.35));

			hPattern32.Lines.Add(new HatchLine(0.0, 0.0, 4.7625, 6.35, 6.35, 6.35, -6.35));

			hPattern32.Lines.Add(new HatchLine(90.0, 0.79375, 5.55625, 6.35, 6.35, 6.35, -6.35));

			hPattern32.Lines.Add(new HatchLine(90.0, 3.175, 5.55625, 6.35, 6.35, 6.35, -6.35));

			hPattern32.Lines.Add(new HatchLine(90.0, 5.55625, 5.55625, 6.35, 6.35, 6.35, -6.35));

			Patterns[text32] = hPattern32;

			string text33 = ad.ajm.rji();

			HatchPattern hPattern33 = new HatchPattern(text33, ad.ajm.rjj());

			// The families of this pattern use only the angles 0, 60, 120, 180, 240 and 300, and
			// all of them share the fifth value 26.3965. The sign of the fourth value follows the
			// angle: -15.24 for 0, 60 and 180, and 15.24 for 120, 240 and 300.
			hPattern33.Lines.Add(new HatchLine(60.0, 0.0, 0.0, -15.24, 26.3965, 27.94, -2.54));

			hPattern33.Lines.Add(new HatchLine(180.0, 0.0, 0.0, -15.24, 26.3965, 27.94, -2.54));

			hPattern33.Lines.Add(new HatchLine(300.0, 0.0, 0.0, 15.24, 26.3965, 27.94, -2.54));

			hPattern33.Lines.Add(new HatchLine(60.0, 2.54, 0.0, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(300.0, 2.54, 0.0, 15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(60.0, -1.27, 2.1997, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(180.0, -1.27, 2.1997, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(300.0, -1.27, -2.1997, 15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(180.0, -1.27, -2.1997, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(60.0, -10.16, 0.0, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(300.0, -10.16, 0.0, 15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(60.0, 5.08, -8.79882, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(180.0, 5.08, -8.79882, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(300.0, 5.08, 8.79882, 15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(180.0, 5.08, 8.79882, -15.24, 26.3965, 5.08, -25.4));

			hPattern33.Lines.Add(new HatchLine(0.0, 5.08, 4.39941, -15.24, 26.3965, 17.78, -12.7));

			hPattern33.Lines.Add(new HatchLine(0.0, 5.08, -4.39941, -15.24, 26.3965, 17.78, -12.7));

			hPattern33.Lines.Add(new HatchLine(120.0, 1.27, 6.59911, 15.24, 26.3965, 17.78, -12.7));

			hPattern33.Lines.Add(new HatchLine(120.0, -6.35, 2.1997, 15.24, 26.3965, 17.78, -12.7));

			hPattern33.Lines.Add(new HatchLine(240.0, -6.35, -2.1997, 15.24, 26.3965, 17.78, -12.7));

			hPattern33.Lines.Add(new HatchLine(240.0, 1.27, -6.59911, 15.24, 26.3965, 17.78, -12.7));

			Patterns[text33] = hPattern33;

			string text34 = ad.ajm.rjk();

			HatchPattern hPattern34 = new HatchPattern(text34, ad.ajm.rjl());

			hPattern34.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35, 6.35, -6.35));

			// This family has a four-value tail, and its offsets (4.49013, 4.49013) are equal.
			hPattern34.Lines.Add(new HatchLine(45.0, 6.35, 0.0, 4.49013, 4.49013, 1.5875, -5.80526, 1.5875, -8.98026));

			Patterns[text34] = hPattern34;

			string text35 = ad.ajm.rjm();

			HatchPattern hPattern35 = new HatchPattern(text35, ad.ajm.rjn());

			hPattern35.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 17.9605, 17.9605, 4.7625, -31.1585));

			hPattern35.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 25.4, 4.7625, -20.6375));

			hPattern35.Lines.Add(new HatchLine(135.0, 0.0, 0.0, 0.0, 25.4, 4.7625, -20.6375));

			Patterns[text35] = hPattern35;

			string text36 = ad.ajm.rjo();

			HatchPattern hPattern36 = new HatchPattern(text36, ad.ajm.rjp());

			hPattern36.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 0.79375));

			hPattern36.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text36] = hPattern36;

			string text37 = ad.ajm.rjq();

			HatchPattern hPattern37 = new HatchPattern(text37, ad.ajm.rjr());

			// Every family of this pattern has its own non-round angle, base point and offsets,
			// all with two-value tails. This is the longest list in the table.
			hPattern37.Lines.Add(new HatchLine(228.0128, 18.288, 25.4, 305.851, 1.88796, 3.41721, -338.305));

			hPattern37.Lines.Add(new HatchLine(184.9697, 16.002, 22.86, -305.855, 1.1002, 5.86405, -580.54));

			hPattern37.Lines.Add(new HatchLine(132.5104, 10.16, 22.352, -377.595, 1.56032, 4.13482, -409.347));

			hPattern37.Lines.Add(new HatchLine(267.2737, 0.254, 16.002, -508.633, 1.20815, 5.34005, -528.664));

			hPattern37.Lines.Add(new HatchLine(292.8337, 0.0, 10.668, -330.198, 1.23208, 5.23634, -518.398));

			hPattern37.Lines.Add(new HatchLine(357.2737, 2.032, 5.842, -508.633, 1.20815, 5.34005, -528.664));

			hPattern37.Lines.Add(new HatchLine(37.6942, 7.366, 5.588, -416.59, 0.913587, 7.06194, -699.131));

			hPattern37.Lines.Add(new HatchLine(72.2553, 12.954, 9.906, 586.404, 0.967664, 6.6672, -660.053));

			hPattern37.Lines.Add(new HatchLine(121.4296, 14.986, 16.256, 387.712, 1.20409, 5.35813, -530.455));

			hPattern37.Lines.Add(new HatchLine(175.2364, 12.192, 20.828, -280.544, 2.10934, 6.11713, -299.739));

			hPattern37.Lines.Add(new HatchLine(222.3974, 6.096, 21.336, 413.481, 0.815543, 7.91078, -783.168));

			hPattern37.Lines.Add(new HatchLine(138.8141, 25.4, 15.748, 234.164, 2.38943, 2.70005, -267.306));

			hPattern37.Lines.Add(new HatchLine(171.4692, 23.368, 17.526, -334.082, 1.25595, 5.13682, -508.546));

			hPattern37.Lines.Add(new HatchLine(225.0, 18.288, 18.288, 17.9605, 17.9605, 3.59209, -32.3289));

			hPattern37.Lines.Add(new HatchLine(203.1986, 16.51, 21.336, -136.743, 3.33517, 1.93441, -191.506));

			hPattern37.Lines.Add(new HatchLine(291.8014, 14.732, 20.574, -80.1833, 4.71665, 2.73566, -134.048));

			hPattern37.Lines.Add(new HatchLine(30.9638, 15.748, 18.034, 91.4773, 4.35607, 4.4432, -143.663));

			hPattern37.Lines.Add(new HatchLine(161.5651, 19.558, 20.32, -56.2253, 8.03219, 3.21287, -77.109));

			hPattern37.Lines.Add(new HatchLine(16.3895, 0.0, 20.574, 265.18, 1.4334, 4.50088, -445.588));

			hPattern37.Lines.Add(new HatchLine(70.3462, 4.318, 21.844, -297.294, 1.70858, 3.77599, -373.822));

			hPattern37.Lines.Add(new HatchLine(293.1986, 19.558, 25.4, -136.743, 3.33517, 3.8688, -189.572));

			hPattern37.Lines.Add(new HatchLine(343.6105, 21.082, 21.844, -265.18, 1.4334, 4.50088, -445.588));

			hPattern37.Lines.Add(new HatchLine(339.444, 0.0, 4.826, -136.751, 2.97284, 4.34035, -212.677));

			hPattern37.Lines.Add(new HatchLine(294.7751, 4.064, 3.302, -306.904, 1.77401, 3.63672, -360.036));

			hPattern37.Lines.Add(new HatchLine(66.8014, 19.812, 0.0, 136.743, 3.33517, 3.8688, -189.572));

			hPattern37.Lines.Add(new HatchLine(17.354, 21.336, 3.556, -345.474, 1.51524, 4.25783, -421.524));

			hPattern37.Lines.Add(new HatchLine(69.444, 7.366, 0.0, -136.751, 2.97284, 2.17018, -214.848));

			hPattern37.Lines.Add(new HatchLine(101.3099, 18.288, 0.0, 104.608, 4.98135, 1.29515, -128.22));

			hPattern37.Lines.Add(new HatchLine(165.9638, 18.034, 1.27, -80.0853, 6.16041, 5.23634, -99.4905));

			hPattern37.Lines.Add(new HatchLine(186.009, 12.954, 2.54, -255.263, 1.32949, 4.85267, -480.414));

			hPattern37.Lines.Add(new HatchLine(303.6901, 15.748, 15.748, -56.3575, 7.04469, 3.66324, -87.9178));

			hPattern37.Lines.Add(new HatchLine(353.1572, 17.78, 12.7, 434.777, 1.00876, 6.39557, -633.16));

			hPattern37.Lines.Add(new HatchLine(60.9454, 24.13, 11.938, -204.766, 2.46708, 2.61508, -258.894));

			// Only the 90 family here and the 0 family a few entries below use round 25.4 offsets.
			// The others carry offsets computed for their own angles.
			hPattern37.Lines.Add(new HatchLine(90.0, 25.4, 14.224, 25.4, 25.4, 1.524, -23.876));

			hPattern37.Lines.Add(new HatchLine(120.2564, 12.446, 3.302, -204.773, 1.82834, 3.52867, -349.339));

			hPattern37.Lines.Add(new HatchLine(48.0128, 10.668, 6.35, 305.851, 1.88796, 6.83443, -334.888));

			hPattern37.Lines.Add(new HatchLine(0.0, 15.24, 11.43, 25.4, 25.4, 6.604, -18.796));

			hPattern37.Lines.Add(new HatchLine(325.3048, 21.844, 11.43, -310.042, 1.60645, 4.0161, -397.593));

			hPattern37.Lines.Add(new HatchLine(254.0546, 25.146, 9.144, 104.669, 3.48897, 3.69829, -181.217));

			hPattern37.Lines.Add(new HatchLine(207.646, 24.13, 5.588, 545.36, 1.07142, 6.02145, -596.125));

			hPattern37.Lines.Add(new HatchLine(175.4261, 18.796, 2.794, 331.174, 1.01277, 6.37029, -630.658));

			hPattern37.Lines.Add(new HatchLine(175.4261, 18.796, 2.794, 331.174, 1.01277, 6.37029, -630.658));

			Patterns[text37] = hPattern37;

			string text38 = ad.ajm.rjs();

			HatchPattern hPattern38 = new HatchPattern(text38, ad.ajm.rjt());

			// The three families share the offsets (0, 5.49926) and the same tail. The third
			// family's base point is moved 3.175 along the second value.
			hPattern38.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.49926, 3.175, -6.35));

			hPattern38.Lines.Add(new HatchLine(120.0, 0.0, 0.0, 0.0, 5.49926, 3.175, -6.35));

			hPattern38.Lines.Add(new HatchLine(60.0, 3.175, 0.0, 0.0, 5.49926, 3.175, -6.35));

			Patterns[text38] = hPattern38;

			string text39 = ad.ajm.rju();

			HatchPattern hPattern39 = new HatchPattern(text39, ad.ajm.rjv());

			hPattern39.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 4.7625, 2.74963, 3.175, -6.35));

			hPattern39.Lines.Add(new HatchLine(120.0, 0.0, 0.0, 4.7625, 2.74963, 3.175, -6.35));

			// The tail order is reversed here (-6.35 then 3.175) compared with the two families
			// above.
			hPattern39.Lines.Add(new HatchLine(60.0, 0.0, 0.0, 4.7625, 2.74963, -6.35, 3.175));

			Patterns[text39] = hPattern39;

			string text40 = ad.ajm.rjw();

			HatchPattern hPattern40 = new HatchPattern(text40, ad.ajm.rjx());

			hPattern40.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 6.35, 1.5875, 25.4, -12.7));

			hPattern40.Lines.Add(new HatchLine(90.0, 0.0, 0.0, -6.35, 1.5875, 25.4, -12.7));

			Patterns[text40] = hPattern40;

			string text41 = ad.ajm.rjy();

			HatchPattern hPattern41 = new HatchPattern(text41, ad.ajm.rjz());

			hPattern41.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 9.525));

			hPattern41.Lines.Add(new HatchLine(0.0, 0.0, 3.175, 0.0, 9.525, 3.175, -3.175));

			hPattern41.Lines.Add(new HatchLine(0.0, 0.0, 6.35, 0.0, 9.525, 3.175, -3.175));

			Patterns[text41] = hPattern41;

			string text42 = ad.ajm.rka();

			HatchPattern hPattern42 = new HatchPattern(text42, ad.ajm.rkb());

			// From here on the patterns use whole and half numbers, all with a fifth value of 5.0.
			// Most have one family, and the ones that need a second family get one.
			hPattern42.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0));

			Patterns[text42] = hPattern42;

			string text43 = ad.ajm.rkc();

			HatchPattern hPattern43 = new HatchPattern(text43, ad.ajm.rkd());

			hPattern43.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -18.0));

			Patterns[text43] = hPattern43;

			string text44 = ad.ajm.rke();

			HatchPattern hPattern44 = new HatchPattern(text44, ad.ajm.rkf());

			hPattern44.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 24.0, -3.0, 0.5, -3.0));

			Patterns[text44] = hPattern44;

			string text45 = ad.ajm.rkg();

			HatchPattern hPattern45 = new HatchPattern(text45, ad.ajm.rkh());

			hPattern45.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 24.0, -3.0, 0.5, -3.0, 0.5, -3.0));

			Patterns[text45] = hPattern45;

			string text46 = ad.ajm.rki();

			HatchPattern hPattern46 = new HatchPattern(text46, ad.ajm.rkj());

			hPattern46.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 24.0, -3.0, 0.5, -3.0, 0.5, -6.5));

			// The magnitudes of the two tails add up to the same 37.5 (24+3+0.5+3+0.5+6.5 and
			// 34+0.5+3), so the two families share one repeat length. Changing one tail without
			// the other breaks that match.
			hPattern46.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, -34.0, 0.5, -3.0));

			Patterns[text46] = hPattern46;

			string text47 = ad.ajm.rkk();

			HatchPattern hPattern47 = new HatchPattern(text47, ad.ajm.rkl());

			hPattern47.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 0.5, -3.0));

			Patterns[text47] = hPattern47;

			string text48 = ad.ajm.rkm();

			HatchPattern hPattern48 = new HatchPattern(text48, ad.ajm.rkn());

			hPattern48.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 24.0, -3.0, 6.0, -3.0));

			Patterns[text48] = hPattern48;

			string text49 = ad.ajm.rko();

			HatchPattern hPattern49 = new HatchPattern(text49, ad.ajm.rkp());

			hPattern49.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 24.0, -3.0, 6.0, -3.0, 6.0, -3.0));

			Patterns[text49] = hPattern49;

			string text50 = ad.ajm.rkq();

			HatchPattern hPattern50 = new HatchPattern(text50, ad.ajm.rkr());

			hPattern50.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 0.5, -3.0));

			Patterns[text50] = hPattern50;

			string text51 = ad.ajm.rks();

			HatchPattern hPattern51 = new HatchPattern(text51, ad.ajm.rkt());

			hPattern51.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 12.0, -3.0, 0.5, -3.0));

			Patterns[text51] = hPattern51;

			string text52 = ad.ajm.rku();

			HatchPattern hPattern52 = new HatchPattern(text52, ad.ajm.rkv());

			hPattern52.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 0.5, -3.0, 0.5, -3.0));

			Patterns[text52] = hPattern52;

			string text53 = ad.ajm.rkw();

			HatchPattern hPattern53 = new HatchPattern(text53, ad.ajm.rkx());

			hPattern53.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 12.0, -3.0, 0.5, -6.5));

			// The tails again total the same, 37 each (12+3+12+3+0.5+6.5 and 33.5+0.5+3).
			hPattern53.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, -33.5, 0.5, -3.0));

			Patterns[text53] = hPattern53;

			string text54 = ad.ajm.rky();

			HatchPattern hPattern54 = new HatchPattern(text54, ad.ajm.rkz());

			hPattern54.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 0.5, -3.0, 0.5, -6.5));

			// The tails total 25.5 each (12+3+0.5+3+0.5+6.5 and 22+0.5+3).
			hPattern54.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, -22.0, 0.5, -3.0));

			Patterns[text54] = hPattern54;

			string text55 = ad.ajm.rla();

			HatchPattern hPattern55 = new HatchPattern(text55, ad.ajm.rlb());

			hPattern55.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, 12.0, -3.0, 12.0, -3.0, 0.5, -10.0));

			// The tails total 40.5 each (12+3+12+3+0.5+10 and 33.5+0.5+3+0.5+3).
			hPattern55.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.0, -33.5, 0.5, -3.0, 0.5, -3.0));

			Patterns[text55] = hPattern55;

			string text56 = ad.ajm.rlc();

			HatchPattern hPattern56 = new HatchPattern(text56, ad.ajm.rld());

			hPattern56.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text56] = hPattern56;

			string text57 = ad.ajm.rle();

			HatchPattern hPattern57 = new HatchPattern(text57, ad.ajm.rlf());

			// The tail has six values, two of them 0.0, so HatchLine receives eleven numbers.
			hPattern57.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 12.7, 6.35, 6.35, -6.35, 0.0, -6.35, 0.0, -6.35));

			Patterns[text57] = hPattern57;

			string text58 = ad.ajm.rlg();

			HatchPattern hPattern58 = new HatchPattern(text58, ad.ajm.rlh());

			hPattern58.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 3.175));

			hPattern58.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text58] = hPattern58;

			string text59 = ad.ajm.rli();

			HatchPattern hPattern59 = new HatchPattern(text59, ad.ajm.rlj());

			hPattern59.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 3.175));

			// The three families differ only in angle (0, 60, 120) and share the offset 3.175.
			hPattern59.Lines.Add(new HatchLine(60.0, 0.0, 0.0, 0.0, 3.175));

			hPattern59.Lines.Add(new HatchLine(120.0, 0.0, 0.0, 0.0, 3.175));

			Patterns[text59] = hPattern59;

			string text60 = ad.ajm.rlk();

			HatchPattern hPattern60 = new HatchPattern(text60, ad.ajm.rll());

			hPattern60.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern60.Lines.Add(new HatchLine(0.0, 0.0, 0.79375, 0.0, 6.35));

			hPattern60.Lines.Add(new HatchLine(0.0, 0.0, 1.5875, 0.0, 6.35));

			Patterns[text60] = hPattern60;

			string text61 = ad.ajm.rlm();

			HatchPattern hPattern61 = new HatchPattern(text61, ad.ajm.rll());

			hPattern61.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern61.Lines.Add(new HatchLine(0.0, 0.0, 0.79375, 0.0, 6.35));

			hPattern61.Lines.Add(new HatchLine(0.0, 0.0, 1.5875, 0.0, 6.35));

			// This pattern has the same three families as the previous one plus a fourth at
			// 3.96875.
			hPattern61.Lines.Add(new HatchLine(0.0, 0.0, 3.96875, 0.0, 6.35));

			Patterns[text61] = hPattern61;

			string text62 = ad.ajm.rln();

			HatchPattern hPattern62 = new HatchPattern(text62, ad.ajm.rlo());

			hPattern62.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 2.38125));

			hPattern62.Lines.Add(new HatchLine(45.0, 1.6838, 0.0, 0.0, 2.38125, 0.0, -2.38125));

			Patterns[text62] = hPattern62;

			string text63 = ad.ajm.rlp();

			HatchPattern hPattern63 = new HatchPattern(text63, ad.ajm.rlq());

			hPattern63.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 3.175, 3.175, -3.175));

			hPattern63.Lines.Add(new HatchLine(90.0, 0.0, 0.0, 0.0, 3.175, 3.175, -3.175));

			Patterns[text63] = hPattern63;

			string text64 = ad.ajm.rlr();

			HatchPattern hPattern64 = new HatchPattern(text64, ad.ajm.rls());

			hPattern64.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 5.49926, 3.175, -3.175));

			hPattern64.Lines.Add(new HatchLine(60.0, 0.0, 0.0, 0.0, 5.49926, 3.175, -3.175));

			// The base point (1.5875, 2.74963) is half of 3.175 and half of 5.49926, the tail and
			// offset values the three families share.
			hPattern64.Lines.Add(new HatchLine(120.0, 1.5875, 2.74963, 0.0, 5.49926, 3.175, -3.175));

			Patterns[text64] = hPattern64;

			string text65 = ad.ajm.rlt();

			HatchPattern hPattern65 = new HatchPattern(text65, ad.ajm.rlu());

			hPattern65.Lines.Add(new HatchLine(45.0, 0.0, 0.0, 0.0, 3.175));

			hPattern65.Lines.Add(new HatchLine(45.0, 0.0, 1.5875, 0.0, 3.175));

			Patterns[text65] = hPattern65;

			string text66 = ad.ajm.rlv();

			HatchPattern hPattern66 = new HatchPattern(text66, ad.ajm.rlw());

			hPattern66.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 12.7, 21.997, 3.175, -22.225));

			hPattern66.Lines.Add(new HatchLine(90.0, 1.5875, 0.0, 21.997, 12.7, 1.5875, -42.4066));

			hPattern66.Lines.Add(new HatchLine(90.0, 1.98438, 0.0, 21.997, 12.7, 1.27, -42.7241));

			hPattern66.Lines.Add(new HatchLine(90.0, 1.19062, 0.0, 21.997, 12.7, 1.27, -42.7241));

			hPattern66.Lines.Add(new HatchLine(60.0, 2.38125, 0.0, 12.7, 21.997, 1.016, -24.384));

			hPattern66.Lines.Add(new HatchLine(120.0, 0.79375, 0.0, 12.7, 21.997, 1.016, -24.384));

			Patterns[text66] = hPattern66;

			string text67 = ad.ajm.rlx();

			HatchPattern hPattern67 = new HatchPattern(text67, ad.ajm.rly());

			hPattern67.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 0.0, 6.35));

			hPattern67.Lines.Add(new HatchLine(0.0, 0.0, 3.175, 0.0, 6.35, 3.175, -3.175));

			Patterns[text67] = hPattern67;

			string text68 = ad.ajm.rlz();

			HatchPattern hPattern68 = new HatchPattern(text68, ad.ajm.rma());

			hPattern68.Lines.Add(new HatchLine(60.0, 0.0, 0.0, 4.7625, 8.24889, 4.7625, -4.7625));

			hPattern68.Lines.Add(new HatchLine(120.0, 0.0, 0.0, 4.7625, 8.24889, 4.7625, -4.7625));

			// The base values -2.38125 and 4.12445 are about half of the offsets 4.7625 and
			// 8.24889, with the first one negated.
			hPattern68.Lines.Add(new HatchLine(0.0, -2.38125, 4.12445, 4.7625, 8.24889, 4.7625, -4.7625));

			Patterns[text68] = hPattern68;

			string text69 = ad.ajm.rmb();

			HatchPattern hPattern69 = new HatchPattern(text69, ad.ajm.rmc());

			hPattern69.Lines.Add(new HatchLine(0.0, 0.0, 0.0, 3.175, 3.175, 3.175, -3.175));

			// The two families mirror each other at 0 and 90, and the second starts 3.175 along,
			// the same amount as its dash.
			hPattern69.Lines.Add(new HatchLine(90.0, 3.175, 0.0, 3.175, 3.175, 3.175, -3.175));

			Patterns[text69] = hPattern69;
		}

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="name">name of the hatch pattern</param>
		/// <param name="description">description of the has pattern</param>
		public HatchPattern(string name, string description = "")
		{
			Name = name;
			// An omitted description becomes the empty string, which replaces the value set by the
			// field initializer.
			Description = description;
		}

		/// <summary>
		/// Copy constructor.
		/// Make sure all the members of the HatchPattern are deep copied or you will run into weird problems
		/// </summary>
		/// <param name="h">HatchPattern to copy from.</param>
		public HatchPattern(HatchPattern h)
		{
			// Only the name and the lines are taken from the source, and every other field keeps
			// its initializer value.
			Name = h.Name;
			// Each line is rebuilt through HatchLine's copy constructor instead of sharing
			// references, so Scale on the copy leaves the source's lines, and any entry in
			// Patterns, unchanged.
			foreach (HatchLine line in h.Lines)
			{
				Lines.Add(new HatchLine(line));
			}
		}

		/// <summary>
		/// scale all the elements of the hatch pattern by the given scale factor
		/// </summary>
		/// <param name="s">scale factor</param>
		public void Scale(double s)
		{
			// loop through the lines in the listing
			foreach (HatchLine line in Lines)
			{
				// tell each line to scale itself
				line.Scale(s);
			}
		}

		/// <summary>
		/// Return a string representation of this hatch pattern but in a form suitable for cut and paste
		/// in a C# program as embedded code.
		/// </summary>
		/// <returns></returns>
		internal string ToCodeString()
		{
			// The text is made of fixed pieces placed around Name and Description, then one
			// wrapped piece per line, then a closing piece that repeats Name.
			string str = ad.ajm.rmd() + Name + ad.ajm.rme() + Description + ad.ajm.rmf();
			// A pattern with no lines still produces the opening and closing pieces, with nothing
			// between them.
			foreach (HatchLine hatchline in Lines)
			{
				// Each line adds its own ToCodeString output between two fixed pieces, in list
				// order, so the text keeps the order of the families.
				str = str + ad.ajm.rmg() + hatchline.ToCodeString() + ad.ajm.rmh();
			}
			return str + ad.ajm.rmi() + Name + ad.ajm.rmj();
		}

		/// <summary>
		/// Draw an image being a rectangle hatched with this pattern and return the image
		/// in the form of a System.Drawing.Image.  Used by the HatchPatternView to draw thumbnails.
		/// </summary>
		/// <param name="w"></param>
		/// <param name="h"></param>
		/// <returns></returns>
		public static System.Drawing.Image Thumbnail(string patternname, int w, int h)
		{
			// The region is a single polygon taken from the w by h extents, so the whole thumbnail
			// area is hatched.
			Region2d region2d = new Region2d();
			Extents2d extents2d = new Extents2d(0.0, 0.0, (double)w, (double)h);
			region2d.Add(extents2d.ToPoly());
			// The hatch entity is given the requested name as it is, even when the lookup below
			// falls back to another pattern. Only its GenerateHatch method is used here.
			EntityHatch entityHatch = new EntityHatch(region2d, patternname, 0.0, 1.0, new Point2d());
			HatchPattern hatchPattern;
			// The null check has to come first, because Dictionary.TryGetValue throws
			// ArgumentNullException for a null key. A missing name or a stored null also leads to
			// the fallback.
			if (patternname == null || !Patterns.TryGetValue(patternname, out hatchPattern) || hatchPattern == null)
			{
				// The fallback reads with the indexer, which throws KeyNotFoundException if the
				// static constructor did not register this key.
				hatchPattern = Patterns[ad.ajm.rgy()];
			}
			// The lines are used from a copy, so nothing done to them while hatching touches the
			// shared entry in Patterns.
			hatchPattern = new HatchPattern(hatchPattern);
			List<Line2d> segments = new List<Line2d>();
			foreach (HatchLine line in hatchPattern.Lines)
			{
				// GenerateHatch appends to the same list for every family, so the segments of all
				// the families end up together in one list.
				entityHatch.GenerateHatch(line, segments);
			}
			List<Entity> entities = new List<Entity>();
			foreach (Line2d line2d in segments)
			{
				EntityLine entityLine = new EntityLine(line2d);
				// Every segment gets the same fixed color value before it is drawn.
				entityLine.Color = 0;
				entities.Add(entityLine);
			}
			// The picture is created outside the using block, so it outlives the painter that
			// draws into it.
			Turtle.PictureGDIPlus pictureGDIPlus = new Turtle.PictureGDIPlus(w, h);
			using (Turtle.PainterGDIPlus painterGDIPlus = new Turtle.PainterGDIPlus(pictureGDIPlus))
			{
				ImageDumper2 imageDumper = new ImageDumper2();
				// The entities are drawn over the same extents used to build the region, so the
				// hatched rectangle fills the w by h picture.
				imageDumper.CreateImage(CoreAPI.CurrentDrawing, painterGDIPlus, entities, extents2d, 0, System.Drawing.Color.White, true, true, true);
			}
			// The painter has been disposed at the end of the using block, so drawing is finished
			// before the image is read.
			return pictureGDIPlus.Image;
		}

		/// <summary>
		/// compute an automatic scale for the hatch pattern lines and scale all of the lines so
		/// that the pattern spread is about 10% of the extents of the bounding box over which
		/// the hatch will be used.  Scale can be continued further
		/// </summary>
		/// <param name="bb">bounding box for the places where the hatch will be used</param>
		private void AutoScale(Extents2d bb)
		{
			// if the pattern of lines has multiple characteristics then the scale is applied to each of them and then they overlay on each other with the goal
			// being to get them all about the same size
			if (Lines.Count <= 0)
			{
				// An empty pattern is left unchanged, because there is nothing to measure.
				return;
			}
			// The extents start empty and grow with each family, so the result covers every
			// family's sample segment.
			Extents2d extents2d = new Extents2d();
			// get the rough area of this pattern, roughness being that we assume the lines are distributed through the extents of their lines
			foreach (HatchLine hatchLine in Lines)
			{
				// create a line at the origin of the HatchLine
				Line2d line2d = new Line2d(hatchLine.Origin, hatchLine.Origin.Polar(hatchLine.Angle, hatchLine.PatternLength));
				// now we have to translate the direction of the vector by the DX as a unit length vector
				Vector2d vector2d = line2d.Direction();
				// Setting Length to DX moves the segment along its own direction by DX. A DX of 0
				// leaves the segment where it is.
				vector2d.Length = hatchLine.DX;
				// The segment is moved before it is added to the extents, so a family with a large
				// DX reaches further along its direction.
				line2d.Translate(vector2d);
				// combine this with everything we found before
				extents2d.Append(line2d.Extents);
			}
			// Extents with no area (all families along one line) give no meaningful ratio, so the
			// pattern is left unscaled, as for an empty pattern.
			if (!(extents2d.Area > 0.0))
			{
				// With a zero-area box the square root below would also come out as 0, but the
				// bb.Area case is handled separately: a bb.Area of 0 gives sqrt(0 / area) = 0,
				// which the clamp then raises to 0.1.
				return;
			}
			// The factor is the square root of the area ratio, so it is a length ratio. For
			// example, a 100 by 100 box (area 10000) against pattern extents of area 100 gives 10,
			// which Scale then applies to lengths. Extents larger than the box give a ratio below
			// 1, and anything under 0.1 is raised to 0.1. For example, the square root of
			// 10000 / 2000000 is about 0.07, which becomes 0.1.
			double scale = Math.Sqrt(bb.Area / extents2d.Area);
			// if too small then pad out the scale factor
			if (scale < 0.1)
			{
				// so we never get zero for the scale factor
				scale = 0.1;
			}
			// apply that scale factor
			Scale(scale);
		}
	}
}
