/*
 * Binds the SQLite C functions used by Sql from a local sqlite3 DLL, using the cdecl convention
 * and UTF-16 strings. Functions that return names or text as pointers are declared privately to
 * return IntPtr. Public wrappers expose them and marshal the pointers to managed strings.
 */
using System;
using System.Runtime.InteropServices;

namespace DALVEREX.DORROTRA.DB.Internal
{
	public static class pinvoke
	{
		/// <summary>
		/// Holds the native library name. Each DllImport below spells the same name out literally,
		/// so a rename must change all of them.
		/// </summary>
		private const string module = "sqlite3-dorrotra.dll";

		// Open database: http://www.sqlite.org/c3ref/open.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_open16", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_open(string path, out IntPtr db);

		// Close a database: http://www.sqlite.org/c3ref/close.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_close", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_close(IntPtr db);

		// Prepare: http://www.sqlite.org/c3ref/prepare.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_prepare16_v2", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_prepare_v2(IntPtr db, string sql, int sql_length, out IntPtr sqlite3_stmt, out IntPtr ignore);

		// Delete a prepared statement: http://www.sqlite.org/c3ref/finalize.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_finalize", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_finalize(IntPtr sqlite3_stmt);

		// Error strings: http://www.sqlite.org/c3ref/errcode.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_errmsg16", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr sqlite3_errmsg_x(IntPtr db);

		// Error codes: http://www.sqlite.org/c3ref/errcode.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_errcode", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_errcode(IntPtr db);

		// Evaluate a prepared statement: http://www.sqlite.org/c3ref/step.html    
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_step", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_step(IntPtr sqlite3_stmt);

		// Number of columns in a result set: http://www.sqlite.org/c3ref/column_count.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_column_count", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_column_count(IntPtr sqlite3_stmt);

		// Result values from a query: http://www.sqlite.org/c3ref/column_blob.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_column_text16", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr sqlite3_column_text_x(IntPtr sqlite3_stmt, int iCol);

		// Name of a result column: http://www.sqlite.org/c3ref/column_name.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_column_name16", CallingConvention = CallingConvention.Cdecl)]
		static extern IntPtr sqlite3_column_name_x(IntPtr sqlite3_stmt, int iCol);

		// Returns the row id of the last inserted record: http://www.sqlite.org/c3ref/last_insert_rowid.html
		[DllImport("sqlite3-dorrotra.dll", CharSet = CharSet.Unicode, EntryPoint = "sqlite3_last_insert_rowid", CallingConvention = CallingConvention.Cdecl)]
		public static extern int sqlite3_last_insert_rowid(IntPtr db);

		/// <summary>
		/// The pointer returned by the private import stays owned by SQLite. Returning IntPtr and
		/// converting with PtrToStringUni stops the marshaler from freeing that native memory,
		/// which it would do if the import returned string directly.
		/// </summary>
		public static string sqlite3_errmsg(IntPtr db)
		{
			// Returns the UTF-16 message for the most recent failure on this db handle, which Sql
			// uses when prepare fails.
			return Marshal.PtrToStringUni(sqlite3_errmsg_x(db));
		}

		/// <summary>
		/// The text is valid only until the next step or finalize of the statement, so callers must
		/// convert it before either. A NULL column gives IntPtr.Zero, which converts to null.
		/// </summary>
		public static string sqlite3_column_text(IntPtr sqlite3_stmt, int iCol)
		{
			return Marshal.PtrToStringUni(sqlite3_column_text_x(sqlite3_stmt, iCol));
		}

		/// <summary>
		/// Sql reads these names once per statement, before stepping, and builds its column list
		/// from them.
		/// </summary>
		public static string sqlite3_column_name(IntPtr sqlite3_stmt, int iCol)
		{
			return Marshal.PtrToStringUni(sqlite3_column_name_x(sqlite3_stmt, iCol));
		}
	}
}
