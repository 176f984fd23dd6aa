/*
 * Implements the PostScript matrix operators over the operand stack and the current transformation
 * matrix (CTM) kept in the graphic state. A matrix operand is a six-number array [a b c d tx ty]
 * that ReadMatrix converts to a Matrix2d; results go back into arrays through the Matrix2d
 * indexer, i = 0..5. Operators that change the CTM premultiply it (M' = X * CTM), so the new
 * transform is applied in user space before the existing one. Operators with an optional matrix
 * operand check whether the top of the stack is a number to pick their form. Operands are only
 * peeked while values are read and checked, and are popped after that, so a Stop leaves the
 * operand stack as it was. Register binds each operator name to its method.
 */
using System;
using System.Drawing.Drawing2D;

using DALVEREX.Genamo;

namespace PSN
{
	/// <summary>
	/// This class implements the matrix operatons: matrix, identmatrix, rotate, translate, scale, concat, concatmatrix, setmatrix, 
	/// currentmatrix, defaultmatrix, transform, dtransform, itransform, idtransform, invertmatrix and initmatrix.
	/// </summary>
	internal class OpMatrix
	{
		/// <summary>
		/// A number representing either 0 or 1. Used when creating identity matrixes.
		/// </summary>
		public static TReal one = new TReal(1.0), zero = new TReal(0.0);

		/// <summary>
		/// Parses a matrix stored in an executionstack at a specified position and returns the Genamo.Matrix2d representation
		/// of that same matrix. If parsing the matrix fails for out-of-range or type-mismatch errors, a
		/// Stop exception is thrown. The matrix pointed to by "pos" is assumed to be contained in a 6 element array.
		/// </summary>
		/// <param name="ps">The execution context whose operand stack holds the stored matrix.</param>
		/// <param name="pos">The function parses the matrix at "position" ps.PeekOp(pos).</param>
		/// <returns>The matrix is returned as a Genamo.Matrix2d</returns>
		internal static Matrix2d ReadMatrix(ExecutionContext ps, int pos) 
		{
			// Values are narrowed to float here, so doubles on the stack lose precision before
			// they reach Matrix2d.
			float[] fMatrix = new float[6]; // array to hold individual values of the matrix
			// pos counts back from the top of the stack: -1 is the top, -2 the entry below it; the
			// array stays on the stack.
			TArray TArray = TArray.Cast(ps.PeekOp(pos));
			// Only a short array is rejected: a longer array is accepted and only its first six
			// elements are read.
			if (TArray.Length < 6) 
			{
				throw new Stop(PostScriptError.rangecheck, "ReadMatrix => to short array for matrix");
			}
			for (int iIndex = 0;iIndex < 6;iIndex++) 
			{
				// Now cast each element in the array to a TNumber to assign values to the matrix
				TNumber TNumber = TArray.Get(iIndex) as TNumber;
				// Any non-numeric element, such as a name or string, fails with typecheck before
				// the matrix is built.
				if (TNumber == null)
				{
					throw new Stop(PostScriptError.typecheck, "Can only create matrix form numerical values");
				}
				fMatrix[iIndex] = (float)TNumber.RealValue;
			}
			return new Matrix2d(fMatrix[0], fMatrix[1], fMatrix[2], fMatrix[3], fMatrix[4], fMatrix[5]);
		} //end ReadMatrix()
		
		/// <summary>
		/// Sets the elements of a previously allocated array to those of an identity matrix: [1.0, 0.0, 0.0, 1.0, 0.0, 0.0]
		/// The array must be of length 6. Note that the array will be pushed on top of the stack.
		/// </summary>
		/// <param name="ps">The execution context that does the "identmatrix" operation.</param>
		
		public static void identmatrix(ExecutionContext ps) 
		{
			// The target array is filled in place and left on the stack, so identmatrix takes one
			// array and returns the same array.
			TArray TArray = TArray.Cast(ps.PeekOp(-1));
			// Arrays longer than six pass this check, and only their first six elements are
			// overwritten.
			if (TArray.Length < 6) 
			{
				throw new Stop(PostScriptError.rangecheck, "identmatrix => to short array for matrix");
			}
			TArray.Put(0, one);
			TArray.Put(1, zero);
			TArray.Put(2, zero);
			TArray.Put(3, one);
			TArray.Put(4, zero);
			TArray.Put(5, zero);
		} //end identmatrix()
		
		/// <summary>
		/// Allocates a new array of length 6 from the current save-memory and sets it to the elements of an identity matrix. The returned array
		/// literal is pushed onto the operand stack.
		/// </summary>
		/// <param name="ps">The execution context that requests the allocation.</param>
		
		public static void  matrix(ExecutionContext ps)
		{
			// The new array is filled through RawArray and then pushed, giving [1 0 0 1 0 0].
			TArray TArray = new TArray(ps.CurrentMemory, 6, true);
			TArray.RawArray[0] = one;
			TArray.RawArray[1] = zero;
			TArray.RawArray[2] = zero;
			TArray.RawArray[3] = one;
			TArray.RawArray[4] = zero;
			TArray.RawArray[5] = zero;

			ps.PushOp(TArray);
		} //end matrix()
		
		/// <summary>
		/// Resets the current transformation matrix to that of the default as stored
		/// in the device's graphic state.
		/// </summary>
		/// <param name="ps">Executioncontext that keeps track of operators.</param>
		
		public static void  initmatrix(ExecutionContext ps)
		{
			// The CTM is replaced by a new Matrix2d built from the device's DefaultMatrix, so any
			// earlier rotate, scale or translate is dropped.
			ps.GraphicState.ctm = new DALVEREX.Genamo.Matrix2d(ps.GraphicState.device.DefaultMatrix);
		} //end initmatrix()
		
		/// <summary>
		/// Given an angle it rotates the current transformation matrix by a certain angle around the origin. The angle can be
		/// followed by a matrix instead, in which case that matrix is set to the rotation matrix. 
		/// </summary>
		/// <param name="ps">Execution context in which the rotate operator is applied.</param>
		
		public static void  rotate(ExecutionContext ps)
		{
			// A number on top means the "angle rotate" form that changes the CTM; otherwise the
			// stack must hold "angle matrix" and only that array is changed.
			if (ps.PeekOp(- 1) is TNumber)
			{
				double dAngle = (ps.PeekOp(- 1) as TNumber).RealValue;
				// Operands are in degrees and System.Math works in radians; e.g. 90 becomes pi/2.
				dAngle = OpMath.DegToRad(dAngle);
				
				// M' = R * M
				ps.GraphicState.ctm = Matrix2d.CreateRotation(dAngle)*ps.GraphicState.ctm;
				// The angle is popped only after the CTM has been updated.
				ps.PopOp(1);
			}
			else
			{
				// In the matrix form the angle sits below the array, at -2.
				double dAngle = TNumber.Cast(ps.PeekOp(- 2)).RealValue;
				TArray m = TArray.Cast(ps.PeekOp(- 1));
				
				// Component check on matrix
				if (m.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "rotate => matrix must be 6 elements long");
				}
				
				dAngle = OpMath.DegToRad(dAngle);
				
				// For 90 degrees the array becomes [0 1 -1 0 0 0], i.e. [cos sin -sin cos 0 0];
				// the CTM is not touched in this form.
				m.Put(0, new TReal(System.Math.Cos(dAngle)));
				m.Put(1, new TReal(System.Math.Sin(dAngle)));
				m.Put(2, new TReal(- System.Math.Sin(dAngle)));
				m.Put(3, new TReal(System.Math.Cos(dAngle)));
				m.Put(4, zero);
				m.Put(5, zero);
				
				// Popping angle and array and pushing the array back replaces the two operands
				// with the filled matrix.
				ps.PopOp(2);
				ps.PushOp(m);
			}
		} //end rotate()
		
		/// <summary>
		/// Translates the given transformation matrix by the given x and y values, ie. M' = T * M. Furthermore, the x and y can
		/// be followed by a matrix in which case that matrix is set to the translation matrix.
		/// </summary>
		/// <param name="ps">The top execution context which makes the translation.</param>
		
		public static void  translate(ExecutionContext ps)
		{
			// Two numbers on top mean "tx ty translate" on the CTM; otherwise the stack holds "tx
			// ty matrix".
			if (ps.PeekOp(- 1) is TNumber)
			{
				double dy = (ps.PeekOp(- 1) as TNumber).RealValue;
				// tx is the deeper operand and ty the top, matching the order the program pushed
				// them.
				double dx = (ps.PeekOp(- 2) as TNumber).RealValue;
				
				// M' = T * M
				ps.GraphicState.ctm = Matrix2d.CreateTranslation(dx, dy)*ps.GraphicState.ctm;
				ps.PopOp(2);
			}
			else
			{
				// In the matrix form tx and ty sit below the array, at -3 and -2.
				double dx = TNumber.Cast(ps.PeekOp(- 3)).RealValue;
				double dy = TNumber.Cast(ps.PeekOp(- 2)).RealValue;
				
				TArray m = TArray.Cast(ps.PeekOp(- 1));
				
				// Component check on matrix
				if (m.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "translate => matrix must be 6 elements long");
				}
				
				// The array becomes the pure translation [1 0 0 1 tx ty]; e.g. 72 144 gives [1 0 0
				// 1 72 144].
				m.Put(0, one);
				m.Put(1, zero);
				m.Put(2, zero);
				m.Put(3, one);
				m.Put(4, new TReal(dx));
				m.Put(5, new TReal(dy));
				
				// Three operands are consumed and the filled array is pushed back as the result.
				ps.PopOp(3);
				ps.PushOp(m);
			}
		} //end translate()
		
		/// <summary>
		/// Scales the current transformation matrix by the two given scaling factors in the horizontal and vertical directions.	
		/// Equivalent to M' = S * M. Note that the matrix in which to store the scaling matrix can also be an argument.
		/// </summary>
		/// <param name="ps">The execution context that does the scale operation.</param>
		public static void  scale(ExecutionContext ps)
		{
			// Two numbers on top mean "sx sy scale" on the CTM; otherwise the stack holds "sx sy
			// matrix".
			if (ps.PeekOp(- 1) is TNumber)
			{
				double dSX = (ps.PeekOp(- 2) as TNumber).RealValue;
				double dSY = (ps.PeekOp(- 1) as TNumber).RealValue;
	
				// Apply scaling to matrix
				ps.GraphicState.ctm = Matrix2d.CreateScaling(dSX, dSY) * ps.GraphicState.ctm;
				ps.PopOp(2);
			}
			else
			{
				// sx and sy sit below the array, in the order they were pushed.
				double dSX = TNumber.Cast(ps.PeekOp(- 3)).RealValue;
				double dSY = TNumber.Cast(ps.PeekOp(- 2)).RealValue;

				TArray m = TArray.Cast(ps.PeekOp(- 1));
				
				// Component check on matrix
				if (m.Length != 6)
				{
					throw new Stop(PostScriptError.rangecheck, "scale => matrix must be 6 elements long");
				}
				
				// The array becomes [sx 0 0 sy 0 0]; e.g. 2 3 gives [2 0 0 3 0 0].
				m.Put(0, new TReal(dSX));
				m.Put(1, zero);
				m.Put(2, zero);
				m.Put(3, new TReal(dSY));
				m.Put(4, zero);
				m.Put(5, zero);
				
				ps.PopOp(3);
				ps.PushOp(m);
			}
		} //end scale()
		
		/// <summary>
		/// Premultiplies the current transformation matrix with the given matrix.
		/// </summary>
		/// <param name="ps">The execution context that does the matrix operation.</param>
		
		public static void  concat(ExecutionContext ps)
		{
			// A short or non-numeric array fails inside ReadMatrix before the CTM is touched.
			Matrix2d m = ReadMatrix(ps, - 1);
			
			// Premultiply CTM
			ps.GraphicState.ctm = m * ps.GraphicState.ctm;
			// Only the matrix operand is consumed; nothing is pushed.
			ps.PopOp(1);
		} //end concat()
		
		/// <summary>
		/// Sets the given array to the product of the two given matrices in the order: m1, m2.
		/// </summary>
		/// <param name="ps">The execution context that does the concatmatrix operation.</param>
		
		public static void  concatmatrix(ExecutionContext ps)
		{
			Matrix2d [] m = new Matrix2d[2];
			
			// Stack layout is "m1 m2 m3": m1 at -3, m2 at -2, and the target array m3 on top.
			m[0] = ReadMatrix(ps, - 3);
			m[1] = ReadMatrix(ps, - 2);
			
			// m3 only receives the result, so its current contents are never read.
			TArray TArray = TArray.Cast(ps.PeekOp(- 1));
			
			// Component check on matrix
			if (TArray.Length != 6)
			{
				throw new Stop(PostScriptError.rangecheck, "concatmatrix => matrix must be 6 elements long");
			}
			
			// Perform the matrix multiply
			m[0] *= m[1];
			
			for (int i = 0; i < 6; i++)
			{
				TArray.Put(i, new TReal(m[0][i]));
			}
			
			// m1, m2 and m3 are popped and m3, now holding the product, is pushed back.
			ps.PopOp(3);
			ps.PushOp(TArray);
		} //end concatmatrix()
		
		/// <summary>
		/// Sets the current transformatin matrix thereby overwriting the old one.
		/// </summary>
		/// <param name="ps">The execution context that does the setmatrix operation.</param>
		public static void  setmatrix(ExecutionContext ps)
		{
			// The array is read in full before the CTM changes, so a bad operand leaves the CTM
			// untouched.
			Matrix2d m = ReadMatrix(ps, - 1);
			
			// Replace CTM
			ps.GraphicState.ctm = m;
			ps.PopOp(1);
		} //end setmatrix()
		
		/// <summary>
		/// Sets the given array to the current transformation matrix of the execution context.
		/// </summary>
		/// <param name="ps">The execution context that keeps track of the current transformation matrix.</param>
		public static void  currentmatrix(ExecutionContext ps)
		{
			// The array is filled in place and left on the stack as the result; arrays longer than
			// six are accepted and only the first six entries change.
			TArray TArray = TArray.Cast(ps.PeekOp(- 1));
			if (TArray.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "currentmatrix => array is to short for matrix");
			}
			
			for (int i = 0; i < 6; i++)
			{
				// Each entry becomes a new TReal, even where the CTM value is a whole number.
				TArray.Put(i, new TReal(ps.GraphicState.ctm[i]));
			}
		} //end currentmatrix()
		
		/// <summary>
		/// Sets the given array to the device's default matrix, the one initmatrix sets: it maps one
		/// user space unit (1 point) to 1/72 inch on the device.
		/// </summary>
		/// <param name="ps">The execution context that does the defaultmatrix operation.</param>
		public static void  defaultmatrix(ExecutionContext ps)
		{
			// Works like currentmatrix but copies the device's DefaultMatrix, the same matrix
			// initmatrix installs.
			TArray TArray = TArray.Cast(ps.PeekOp(- 1));
			if (TArray.Length < 6)
			{
				throw new Stop(PostScriptError.rangecheck, "defaultmatrix => array is to short for matrix");
			}
			
			Matrix2d dm = ps.GraphicState.device.DefaultMatrix;
			for (int i = 0; i < 6; i++)
			{
				TArray.Put(i, new TReal(dm[i]));
			}
		} //end defaultmatrix()
		
		/// <summary>
		/// Transforms a point or a distance given as x and y values (or a dx,dy value)
		/// with the given matrix.
		/// </summary>
		/// <param name="x">The x value to transform; receives the transformed x value.</param>
		/// <param name="y">The y value to transform; receives the transformed y value.</param>
		/// <param name="m">A matrix to use in the transformation.</param>
		/// <param name="deltatransform">When set to true, it does a deltatransform instead of a point transform.</param>
		public static void  TransformPoint(ref double x, ref double y, System.Drawing.Drawing2D.Matrix m, bool deltatransform)
		{
			// Coordinates are narrowed to float because System.Drawing matrices work on PointF.
			System.Drawing.PointF p = new System.Drawing.PointF((float) x, (float) y);
			System.Drawing.PointF[] ptemp = new System.Drawing.PointF[1];
			ptemp[0] = p;
			
			// TransformVectors applies only the linear part; e.g. with a pure translation by
			// (10,20), (1,1) stays (1,1), while TransformPoints gives (11,21).
			if (deltatransform)
			{
				m.TransformVectors(ptemp);
			}
			else
			{
				m.TransformPoints(ptemp);
			}
			
			// Results are written back through the ref parameters, replacing the caller's input
			// values.
			x = ptemp[0].X;
			y = ptemp[0].Y;
		} //end TransformPoint()
		
		
		/// <summary>
		/// Transforms a point given as a pair of x,y coordinates with the given matrix.
		/// </summary>
		/// <param name="p">The x,y value to transform.</param>
		/// <param name="m">A matrix to use in the transformation.</param>
		/// <returns>The transformed point.</returns>
		public static System.Drawing.PointF TransformPoint(System.Drawing.PointF p, System.Drawing.Drawing2D.Matrix m)
		{
			// The System.Drawing transform methods take arrays, so the single point is wrapped in
			// a one-element array and read back from it.
			System.Drawing.PointF[] pf = new System.Drawing.PointF[1];
			pf[0] = p;
			m.TransformPoints(pf);
			return pf[0];
		} //end TransformPoint()
		
		/// <summary>
		/// Transforms the coordinates given in user space into device space by the current transformation matrix: (x',y') = (x,y)M. 
		/// If the top of the stack is not a number, it is read as a matrix which is used instead of the current
		/// transformation matrix.
		/// </summary>
		/// <param name="ps">The execution context that contains the transform operator.</param>
		
		public static void  transform(ExecutionContext ps)
		{
			// Two numbers on top mean "x y transform" with the CTM; otherwise the stack holds "x y
			// matrix" and that matrix is used.
			if (ps.PeekOp((- 1)) is TNumber)
			{
				double y = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				// The variable named y holds the deeper operand and x the top one; the point is
				// built as (deeper, top), which keeps the order the program pushed.
				double x = TNumber.Cast(ps.PeekOp((- 1))).RealValue;
			
				// (x', y') = (x, y)M
				DALVEREX.Genamo.Point2d p = new DALVEREX.Genamo.Point2d(y, x);
				p.Transform(ps.GraphicState.ctm);
			
				// The two inputs are replaced by the transformed pair, pushed first coordinate
				// then second.
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				// In the matrix form the two coordinates sit below the array, at -3 and -2.
				double y = TNumber.Cast(ps.PeekOp((- 3))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				Matrix2d m = ReadMatrix(ps, - 1);
			
				DALVEREX.Genamo.Point2d p = new DALVEREX.Genamo.Point2d(y, x);
				p.Transform(m);
			
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		} //end transform()

		/// <summary>
		/// Performs the same operation as transform except that the transformation does not consider translation. This is useful
		/// for transforming widths or heights that do not have translatable quantities.
		/// </summary>
		/// <param name="ps">The execution context that performs the deltatransform operation.</param>
		public static void  dtransform(ExecutionContext ps)
		{
			// Same operand layouts and stack handling as transform; the only difference is that
			// Vector2d is used in place of Point2d.
			if (ps.PeekOp((- 1)) is TNumber)
			{
				double y = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 1))).RealValue;
			
				// (x', y') = (x, y)M
				DALVEREX.Genamo.Vector2d p = new DALVEREX.Genamo.Vector2d(y, x);
				p.Transform(ps.GraphicState.ctm);
			
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double y = TNumber.Cast(ps.PeekOp((- 3))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				Matrix2d m = ReadMatrix(ps, - 1);
			
				DALVEREX.Genamo.Vector2d p = new DALVEREX.Genamo.Vector2d(y, x);
				p.Transform(m);
			
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			
		} //end dtransform()

		/// <summary>
		/// Transforms the given coordinates in device space into user space by the inverse of the current transformation matrix:
		/// (x',y') = (x,y)M^-1. If the top of the stack is not a number, the inverse of the given matrix is used instead.
		/// </summary>
		/// <param name="ps">The execution context that performs the itransform operation.</param>
		public static void  itransform(ExecutionContext ps)
		{
			// Same operand layouts as transform, but the point is mapped by the inverse of the CTM
			// or of the given matrix.
			if (ps.PeekOp((- 1)) is TNumber)
			{
				double y = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 1))).RealValue;
			
				// A singular CTM, e.g. after 0 0 scale, has no inverse and fails with
				// undefinedresult before anything is popped.
				if (!ps.GraphicState.ctm.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "itransform => non invertible matrix");
				}
			
				Matrix2d m = ps.GraphicState.ctm.Inverse;
				DALVEREX.Genamo.Point2d p = new DALVEREX.Genamo.Point2d(y, x);
				p.Transform(m);
			
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double y = TNumber.Cast(ps.PeekOp((- 3))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				// The given matrix is read and tested before inversion; the CTM is not used in
				// this form.
				Matrix2d m = ReadMatrix(ps, - 1);
			
				if (!m.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "itransform => non invertible matrix");
				}
			
				m = m.Inverse;
				DALVEREX.Genamo.Point2d p = new DALVEREX.Genamo.Point2d(y, x);
				p.Transform(m);
			
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		} //end itransform()

		/// <summary>
		/// Performs the same operation as itransform except that the transformation does not consider translation. This is useful
		/// for transforming widths or heights that do not have translatable quantities.
		/// </summary>
		/// <param name="ps">The execution context that performs the idtransform operation.</param>

		public static void  idtransform(ExecutionContext ps)
		{
			// Combines itransform's inversion with dtransform's use of Vector2d.
			if (ps.PeekOp((- 1)) is TNumber)
			{
				double y = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 1))).RealValue;
			
				// As in itransform, a singular matrix stops the operator with undefinedresult and
				// leaves the operands in place.
				if (!ps.GraphicState.ctm.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "idtransform => non invertible matrix");
				}
			
				Matrix2d m = ps.GraphicState.ctm.Inverse;
				DALVEREX.Genamo.Vector2d p = new DALVEREX.Genamo.Vector2d(y, x);
				p.Transform(m);
			
				ps.PopOp(2);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
			else
			{
				double y = TNumber.Cast(ps.PeekOp((- 3))).RealValue;
				double x = TNumber.Cast(ps.PeekOp((- 2))).RealValue;
				Matrix2d m = ReadMatrix(ps, - 1);
			
				if (!m.IsInvertible)
				{
					throw new Stop(PostScriptError.undefinedresult, "idtransform => non invertible matrix");
				}
			
				m = m.Inverse;
				DALVEREX.Genamo.Vector2d p = new DALVEREX.Genamo.Vector2d(y, x);
				p.Transform(m);
			
				ps.PopOp(3);
				ps.PushOp(new TReal(p.x));
				ps.PushOp(new TReal(p.y));
			}
		} //end idtransform()
		
		/// <summary>
		/// Inverts a given matrix and stores it in the given array: M^-1. A non invertible matrix will throw a Stop exception.
		/// </summary>
		/// <param name="ps">The execution context that performs the invertmatrix operation.</param>

		public static void  invertmatrix(ExecutionContext ps)
		{
			// Stack layout is "m1 m2": m1 at -2 is inverted and the result is written into m2 on
			// top.
			Matrix2d m = ReadMatrix(ps, - 2);
			
			TArray TArray = TArray.Cast(ps.PeekOp(- 1));
			
			// Component check on matrix
			if (TArray.Length != 6)
			{
				throw new Stop(PostScriptError.rangecheck, "invertmatrix => array must be of length 6");
			}
			
			// A matrix with zero determinant, e.g. [0 0 0 0 0 0], cannot be inverted and fails
			// with undefinedresult.
			if (!m.IsInvertible)
			{
				throw new Stop(PostScriptError.undefinedresult, "invertmatrix => non invertible matrix");
			}
			
			m = m.Inverse;
			
			for (int i = 0; i < 6; i++)
			{
				TArray.Put(i, new TReal(m[i]));
			}
			
			// Both operands are popped and m2, now holding the inverse, is pushed back.
			ps.PopOp(2);
			ps.PushOp(TArray);
		} //end invertmatrix()

		
		/// <summary>
		/// Registers all of the matrix operators with the given interpreter.
		/// </summary>
		/// <param name="i">An interpreter on which to register the operators.</param>
		public static void  Register(Interpreter i)
		{
			// Each entry binds a PostScript operator name to its method; the interpreter invokes
			// the method with the running execution context.
			i.RegisterSystemOp("matrix", new OperandDelegate(matrix));
			i.RegisterSystemOp("identmatrix", new OperandDelegate(identmatrix));
			i.RegisterSystemOp("initmatrix", new OperandDelegate(initmatrix));
			i.RegisterSystemOp("rotate", new OperandDelegate(rotate));
			i.RegisterSystemOp("translate", new OperandDelegate(translate));
			i.RegisterSystemOp("scale", new OperandDelegate(scale));
			i.RegisterSystemOp("concat", new OperandDelegate(concat));
			i.RegisterSystemOp("concatmatrix", new OperandDelegate(concatmatrix));
			i.RegisterSystemOp("setmatrix", new OperandDelegate(setmatrix));
			i.RegisterSystemOp("currentmatrix", new OperandDelegate(currentmatrix));
			i.RegisterSystemOp("defaultmatrix", new OperandDelegate(defaultmatrix));
			i.RegisterSystemOp("transform", new OperandDelegate(transform));
			i.RegisterSystemOp("dtransform", new OperandDelegate(dtransform));
			i.RegisterSystemOp("itransform", new OperandDelegate(itransform));
			i.RegisterSystemOp("idtransform", new OperandDelegate(idtransform));
			i.RegisterSystemOp("invertmatrix", new OperandDelegate(invertmatrix));
		} //end Register()
	} //end class OpMatrix
} //end namespace PSN
