/*
 * Implements the PostScript operators for dictionaries, arrays, strings and the dictionary stack,
 * each as a static method that works on a shared ExecutionContext. Every operator reads its
 * operands by peeking at negative offsets from the top of the operand stack, where -1 is the top.
 * It validates them and only then pops them and pushes its results, so a Stop thrown during
 * validation leaves the operands in place. Register binds each method to its PostScript name on
 * the Interpreter. A few operators are built from others: "]" chains counttomark, array, astore,
 * exch and pop, and the search operators share one helper.
 */
using System;
using System.Collections.Generic;

namespace PSN
{

	public static class OpStringDictArray
	{
		// def - put a key-value pair into the current dictionary.
		internal static void def(ExecutionContext ps)
		{
			// Key is the second item from the top and the value is the top, matching the order
			// "key value def" leaves them in.
			TAny key = ps.PeekOp(-2);
			TAny val = ps.PeekOp(-1);

			ps.CurrentDictionary.Put(key, val);

			// Both operands are popped only after Put succeeds.
			ps.PopOp(2);
		}

		// array - create an array of given length.
		//
		// int array -> array
		//
		internal static void array(ExecutionContext ps)
		{
			int len = ps.ReadInt(-1);
			// Zero is allowed and yields an empty array; only negative lengths raise rangecheck.
			if (len < 0)
			{
				throw new Stop(PostScriptError.rangecheck,"array => array cannot have negative length");
			}
			TArray result = new TArray(ps.CurrentMemory, len, true);
			result.Literal = true;
			ps.PopOp(1);
			ps.PushOp(result);
		}

		// length - length of composite object
		//
		//	dict -> int
		//	array -> int
		//	string -> int
		//	name -> int
		//
		//	length returns the number of elements in the composite object dict, array, and string, and the number of
		//	characters in name. For strings, the length is the number of characters intended to be printed... is NOT
		//	the allocated length of the string, even when the allocated length is known.
		//
		//	Errors: stackunderflow, typecheck
		//
		internal static void length(ExecutionContext ps)
		{
			// The type tests are ordered, and the first match supplies the count; any other
			// operand type falls through to typecheck.
			TAny seq = ps.PeekOp(-1);
			int len;
			if (seq is TString)
			{
				len = ((TString)seq).Length;
			}
			else if (seq is TArray)
			{
				len = ((TArray)seq).Length;
			}
			else if (seq is TDict)
			{
				len = ((TDict)seq).Length;
			}
			else if (seq is TName)
			{
				len = ((TName)seq).Length;
			}
			else
			{
				throw new Stop(PostScriptError.typecheck, "length => unexpected operand: " + seq.TypeString);
			}
			ps.PopOp(1);
			ps.PushOp(new TInt(len));
		}

		// dict - create a dictionary capable of holding int elemenets.
		//
		//	int dict -> dict
		//
		//	create an empty dictionary capable of holding int elements. The created dictionary has a literal
		//	attribute, is allocated in local or global virtual memory, and has an initial length of zero, but has a
		//	maximum length of int.
		//
		//	Errors: limitcheck, rangecheck, stackunderflow, typecheck, undefined
		//
		internal static void dict(ExecutionContext ps)
		{
			// The integer becomes the capacity passed to the new TDict; the dictionary itself
			// starts with no entries.
			int len = ps.ReadInt(-1);
			if (len < 0)
			{
				throw new Stop(PostScriptError.rangecheck, "dict => dict cannot have negative length");
			}
			TDict d = new TDict(ps.CurrentMemory, len);
			ps.PopOp(1);
			ps.PushOp(d);
		}

		// dictstack - put dictionary stack into array.
		//
		//	array dictstack subarray
		//	array is receptacle for array of dictionaries from dictionary stack.
		//	subarray is initial subarray of array filled with dictionaries from top of dictionary stack.
		//	Errors: invalidaccess, rangecheck, stackunderflow, typecheck
		//
		internal static void dictstack(ExecutionContext ps)
		{
			// The receptacle is narrowed to exactly as many slots as the dictionary stack holds,
			// and that subarray, not the whole array, is what gets pushed.
			TArray target = TArray.Cast(ps.PeekOp(-1)).SubArray(0, ps.DictStack.Count);
			int index = 0;
			// begin appends dictionaries with Add, so this enumeration visits the bottom of the
			// stack first and writes it at index 0.
			foreach (TDict dic in ps.DictStack)
			{
				target.Put(index++, dic);
			}
			ps.PopOp(1);
			ps.PushOp(target);
		}

		// astore - store objects from operand stack into array.
		//
		//	any_0, ..., any_n-1 array astore array
		//	astore moves the top n objects from the operand stack into array, where n is the length of the array.
		//	The element any_n-1 is placed in array element index n-1, and so on, meaning that the operands are
		//	stored into array in order. astore then pushes array on the operand stack.
		//
		//	Errors: invalidaccess, stackunderflow, typecheck
		//
		internal static void astore(ExecutionContext ps)
		{
			// The array's own length decides how many operands are consumed, so an array of length
			// n needs n objects beneath it.
			TArray target = TArray.Cast(ps.PeekOp(-1));
			int i = -2;
			int len = target.Length;
			int index = len - 1;
			// Walks the stack downward while filling the array from its last slot. For example,
			// with "a b c arr" and length 3, c at -2 goes to index 2, b at -3 to index 1 and a at
			// -4 to index 0.
			for (int opc = 0; opc < len; opc++)
			{
				target.Put(index, ps.PeekOp(i));
				i--;
				index--;
			}
			// Pops the n stored objects plus the array itself, then pushes the array back.
			ps.PopOp(len + 1);
			ps.PushOp(target);
		}

		// maxlength - maximum useful length of dictionary.
		//
		//	dict maxlength int
		//	returns the number of key-value pairs for which sufficient space has been allocated.
		//	Errors: invalidaccess, rangecheck, stackunderflow, typecheck
		//
		internal static void maxlength(ExecutionContext ps)
		{
			TDict target = TDict.Cast(ps.PeekOp(-1));
			ps.PopOp(1);
			// The result is computed from the current entry count rather than a stored capacity: 3
			// entries give max(10, 6) = 10, and 7 entries give 14.
			ps.PushOp(new TInt(Math.Max(10, target.Hashtable.Count * 2)));
		}

		// begin - push dictionary onto dictionary stack.
		//
		//	dict begin -
		//	pushes dict onto the dictionary stack, causing it to become the current dictionary.
		//
		//	Errors: dictstackoverflow, invalidaccess, stackunderflow, typecheck
		//
		internal static void begin(ExecutionContext ps)
		{
			TDict op = TDict.Cast(ps.PeekOp(-1));
			// The dictionary is appended at the end of DictStack, and end removes entries from
			// that same end.
			ps.DictStack.Add(op);
			ps.PopOp(1);
		}
		// end - pop dictionary from dictionary stack.
		//
		//	(-) end (-)
		//	pops the top dictionary off the dictionary stack. Usually used in conjunction with begin to temporarily
		//	substitute a new current dictionary for a syntactically bracketed group of definitions.
		//
		//	Errors: dictstackunderflow
		//
		internal static void end(ExecutionContext ps)
		{
			// The three bottom entries are never removed here. Trying to go below them throws a
			// plain Exception rather than a Stop.
			if (ps.DictStack.Count <= 3)
				throw new Exception("dictstackunderflow");
			ps.DictStack.RemoveAt(ps.DictStack.Count - 1);
		}

		// array create from operand stack items
		//
		internal static void _arraycreate(ExecutionContext ps)
		{
			// Traced for "mark 1 2 ]": counttomark pushes 2, array replaces the 2 with an empty
			// array of length 2, and astore fills it and leaves "mark arr". exch then gives "arr
			// mark", and pop drops the mark.
			OpStack.counttomark(ps);
			array(ps);
			astore(ps);
			OpStack.exch(ps);
			OpStack.pop(ps);
		}

		// load - search dictionary stack and load value associated with key onto operand stack.
		//
		//	key load value
		//	searches the dictionary stack for key, using the same search order as load, and pushes the associated
		//	value on the operand stack. Same as load, but doesn't execute it.
		//
		//	Errors: invalidaccess, stackunderflow, typecheck, undefined
		//
		internal static void load(ExecutionContext ps)
		{
			TAny key = ps.PeekOp(-1);
			// ResolveIdentifier does the dictionary stack lookup. The key stays on the stack until
			// the lookup returns.
			TAny val = ps.ResolveIdentifier(key);
			ps.PopOp(1);
			ps.PushOp(val);
		}

		// where - find dictionary in which key is defined.
		//
		//	key where dict true
		//	key where false
		//
		//	searches the dictionary stack for key using the same search order as load.
		//	If key is found in some dictionary, where returns that dictionary and true.
		//	If key is not found, where simply returns false.
		//
		//	Errors: invalidaccess, stackunderflow, typecheck
		//
		internal static void where(ExecutionContext ps)
		{
			TAny key = ps.PeekOp(-1);
			// Only the out parameter is used here, and a null dictionary means the key was not
			// found.
			ps.SearchDictStack(key, out TDict found);
			// The key is popped before either branch pushes, so the result replaces it.
			ps.PopOp(1);
			if (found==null)
			{
				ps.PushOp(new TBool(false));
			}
			else
			{
				// The dictionary is pushed before the boolean, so true ends up on top as the
				// operator's signature requires.
				ps.PushOp(found);
				ps.PushOp(new TBool(true));
			}
		}

		//
		// cleardictstack - empty dictionary stack
		//
		internal static void cleardictstack(ExecutionContext ps)
		{
			// Pops from the top down to the same three-entry floor that end keeps.
			while (ps.DictStack.Count > 3)
				ps.DictStack.RemoveAt(ps.DictStack.Count - 1);
		}

		// get - get an element identified by key or index from a composite object
		//
		//	array index get any
		//	dict key get any
		//	string index get int
		internal static void get(ExecutionContext ps)
		{
			// The container is the second item from the top and the index or key is the top.
			TAny seq = ps.PeekOp(-2);
			TAny key = ps.PeekOp(-1);
			TAny ret;
			if (seq is TArray)
			{
				ret = ((TArray)seq).Get(key);
			}
			else if (seq is TString)
			{
				// A string element comes back as a character, so it is wrapped in a TInt to push
				// its character code.
				ret = new TInt(((TString)seq).Get(key));
			}
			else if (seq is TDict)
			{
				ret = ((TDict)seq).Get(key);
			}
			else
			{
				throw new Stop(PostScriptError.typecheck, "get => unexpected operand :" + seq.TypeString);
			}
			ps.PopOp(2);
			ps.PushOp(ret);
		}

		// put - replace element identified by key or index with a given value
		//
		//	array index any put -
		//	dict key any put -
		//	string index int put -
		//
		internal static void put(ExecutionContext ps)
		{
			TAny seq = ps.PeekOp(-3);
			TAny key = ps.PeekOp(-2);
			TAny value = ps.PeekOp(-1);
			// Each branch stores the value, and the three operands are popped only after the store
			// completes.
			if (seq is TArray)
			{
				((TArray)seq).Put(key, value);
			}
			else if (seq is TString)
			{
				// Both the index and the value must be TInt for strings. The value is then
				// narrowed to a char with a cast before storing.
				TInt i = value as TInt;
				TInt idx = key as TInt;
				// This check throws a plain Exception, whereas the type checks in the other
				// branches throw a Stop.
				if (i==null || idx==null) throw new Exception("put => string putting requires two integers but got "+value.TypeString+" and "+key.TypeString);
				((TString)seq).Put(idx.IntValue, (char)i.IntValue);
			}
			else if (seq is TDict)
			{
				((TDict)seq).Put(key, value);
			}
			else
			{
				throw new Stop(PostScriptError.typecheck,"put => unexpected operand " + seq.TypeString);
			}
			ps.PopOp(3);
		}

		// aload - convert an array to an operator stack
		//
		//	array aload any_0 ... any_n-1 array
		//	array is pushed onto the operand stack
		//
		internal static void aload(ExecutionContext ps)
		{
			// The array is popped first and then pushed again last, so it ends up above its
			// elements.
			TArray arr = TArray.Cast(ps.PeekOp(-1));
			int i = 0;
			int SIZE = arr.Length;
			ps.PopOp(1);
			// Elements are pushed from index 0 upward, which leaves the last element directly
			// beneath the array.
			for (i = 0; i < SIZE; i++)
			{
				ps.PushOp(arr.Get(i));
			}
			ps.PushOp(arr);
		}

		// store - replace top value in dictionary stack with another value
		//
		//	key any store -
		//	first searches the dictionary stack for key, using the same search order as load.
		//	When key is found, its associated value is replaced with any.
		//	If key is not found in any dictionary, key and any are stored in the current dictionary,
		//	just as if the def operator were used.
		//
		//	Errors: invalidaccess, stackunderflow, typecheck
		//
		internal static void store(ExecutionContext ps)
		{
			TAny key = ps.PeekOp(-2);
			TAny value = ps.PeekOp(-1);
			// The search runs before anything is popped. If the key is found, its value is
			// replaced in the dictionary that holds it, even when that is not the current one.
			ps.SearchDictStack(key, out TDict found);
			if (found == null)
			{
				ps.CurrentDictionary.Put(key, value);
			}
			else
			{
				found.Put(key, value);
			}
			ps.PopOp(2);
		}

		// create dictionary from operand stack
		//
		//	mark key1 ... keyn >> dict
		//	creates a dictionary populated by the elements of the stack from the pov of a dictionary
		//	Errors: dictfull, rangecheck, stackunderflow, unmatchedmark
		//
		internal static void _dictcreate(ExecutionContext ps)
		{
			// The mark itself is not counted. An odd count means some key has no value, so it is
			// rejected before any dictionary is built.
			int len = OpStack.InternalCountToMark(ps);
			if (len%2!=0)
			{
				throw new Stop(PostScriptError.rangecheck,">> operand wants an even number of operands after the <<");
			}
			// Capacity is set to the number of pairs, len / 2.
			TDict target = new TDict(ps.CurrentMemory, len / 2);
			int index = -2;
			int orglen = len + 1;
			// Pairs are read from the top down, with the key at index and its value at index + 1.
			// For "mark /a 1 /b 2", len is 4: /b 2 is stored first from offsets -2 and -1, then /a
			// 1 from -4 and -3.
			while (len > 0)
			{
				TAny key = ps.PeekOp(index);
				TAny value = ps.PeekOp(index + 1);
				target.Put(key, value);
				len-=2;
				index-=2;
			}
			// orglen is len + 1, so this pop also removes the mark.
			ps.PopOp(orglen);
			ps.PushOp(target);
		}

		//
		// known - test whether key is defined in dictionary
		//
		internal static void known(ExecutionContext ps)
		{
			TDict dict = TDict.Cast(ps.PeekOp(-2));
			TAny key = ps.PeekOp(-1);
			// The test goes straight to the underlying Hashtable, so the result depends only on
			// that one dictionary and never on the dictionary stack.
			bool ret = dict.Hashtable.ContainsKey(key);
			ps.PopOp(2);
			ps.PushOp(new TBool(ret));
		}

		// search - search a string for a given substring.
		//
		// search performs the same operations as anchorsearch except that, if search fails at the first position in
		// the string, it successively retries the operation at each position in the string.
		//
		// performs the same search operations as anchorsearch, except that, if string does not initially match
		// seek, search repeatedly shortens string at the front, starting with the second character, and then tries
		// to match seek again until a match is found or string reaches zero length.
		//
		// string seek search post match pre true
		// string seek search string false
		//
		static bool InternalSearch(ExecutionContext ps, out TString post, out TString match, out TString pre, out TString orig, bool anchorsearch)
		{
			// Both operands are converted to .NET strings with CVSString and compared with
			// ordinal, character-by-character matching. The indices found are then applied back to
			// orig through SubString.
			orig = TString.Cast(ps.PeekOp(-2));
			TString seek = TString.Cast(ps.PeekOp(-1));
			string search = orig.CVSString();
			string compare = seek.CVSString();
			// IndexOf returns the first occurrence. Anchored mode therefore succeeds only when
			// that first occurrence is at position 0, and an empty seek always matches at 0.
			int idx = search.IndexOf(compare, StringComparison.Ordinal);
		
			// The operands are popped before the outcome is known, and orig is handed back through
			// an out parameter so callers can push it on failure.
			ps.PopOp(2);
			if ((!anchorsearch && idx >= 0) || (anchorsearch && idx == 0))
			{
				// Example: "abcde" with seek "cd" gives idx 2. post is SubString(4, 1) = "e",
				// match is SubString(2, 2) = "cd" and pre is SubString(0, 2) = "ab".
				post = orig.SubString(idx + seek.Length, orig.Length - (idx + seek.Length));
				match = orig.SubString(idx, seek.Length);
				pre = orig.SubString(0, idx);
				return true;
			}
			// On failure all three substrings are null, and callers use only orig.
			post = match = pre = null;
			return false;
		}

		internal static void search(ExecutionContext ps)
		{
			// The false argument lets a match at any position succeed.
			bool ret = InternalSearch(ps, out TString post, out TString match, out TString pre, out TString orig, false);
			if (ret)
			{
				// Pushed in the order post, match, pre, true, so true is on top with pre beneath
				// it.
				ps.PushOp(post);
				ps.PushOp(match);
				ps.PushOp(pre);
				ps.PushOp(new TBool(true));
			}
			else
			{
				ps.PushOp(orig);
				ps.PushOp(new TBool(false));
			}
		}

		// anchorsearch - test for initial subtring and return rest of string
		//
		// seek anchorsearch searches string for a match with the contents of seek at the beginning of its contents.
		// If a match is found: anchorsearch returns a boolean true followed by the substring of string following the match,
		// followed by the matching substring taken from string.
		// If no match is found: anchorsearch simply returns a boolean false.
		//
		// string seek anchorsearch post match true
		// string seek anchorsearch string false
		//
		internal static void anchorsearch(ExecutionContext ps)
		{
			// The true argument requires the match to begin at index 0. The pre substring is
			// computed but not pushed.
			bool ret = InternalSearch(ps, out TString post, out TString match, out TString pre, out TString orig, true);
			if (ret)
			{
				ps.PushOp(post);
				ps.PushOp(match);
				ps.PushOp(new TBool(true));
			}
			else
			{
				ps.PushOp(orig);
				ps.PushOp(new TBool(false));
			}
		}

		// countdictstack - count the number of items on the dictionary stack.
		//
		// Returns an integer with the dimensions of the array returned by dictstack.
		//
		// - countdictstack int
		//
		internal static void countdictstack(ExecutionContext ps)
		{
			// The count covers every entry on the dictionary stack, including the bottom ones that
			// end and cleardictstack never remove.
			ps.PushOp(new TInt(ps.DictStack.Count));
		}

		// create string
		//
		//	int string string
		//
		internal static void _string(ExecutionContext ps)
		{
			// Unlike array and dict, this operator does its own integer check so that it can raise
			// typecheck with a message specific to string.
			TInt length = ps.PeekOp(-1) as TInt;
			if (length == null)
			{
				throw new Stop(PostScriptError.typecheck, "string => integer expected for length");
			}
			if (length.IntValue < 0)
			{
				throw new Stop(PostScriptError.rangecheck, "string => string cannot have negative length");
			}
			// The new string is backed by a char array of the requested size, filled with zero
			// characters.
			TString s = new TString(ps.CurrentMemory, new char[length.IntValue], true);
			ps.PopOp(1);
			ps.PushOp(s);
		}

		//
		// currentdict - put current dictionary on operand stack
		//
		internal static void currentdict(ExecutionContext ps)
		{
			ps.PushOp(ps.CurrentDictionary);
		}

		//
		// getinterval - return subarray or substring
		//
		internal static void getinterval(ExecutionContext ps)
		{
			TAny seq = ps.PeekOp(-3);
			// Both the start index and the length must be TInt. The type of the sequence is
			// checked only after these two.
			TInt start = ps.PeekOp(-2) as TInt;
			TInt sublen = ps.PeekOp(-1) as TInt;
			if (start == null || sublen == null)
			{
				throw new Stop(PostScriptError.typecheck, "getinterval => length or index is not an integer");
			}
			int i1 = start.IntValue;
			int i2 = sublen.IntValue;
			TAny subseq;
			if (seq is TString)
			{
				// The interval is taken by SubString or SubArray, which receive the start and
				// length unchanged.
				subseq = (seq as TString).SubString(i1, i2);
			}
			else if (seq is TArray)
			{
				subseq = (seq as TArray).SubArray(i1, i2);
			}
			else
			{
				throw new Stop(PostScriptError.typecheck, "getintervall => sequence must be array or string");
			}
			ps.PopOp(3);
			ps.PushOp(subseq);
		}

		//
		// putinterval - replace array or string elements
		//
		internal static void putinterval(ExecutionContext ps)
		{
			// The index is the middle operand. The destination is at -3 and the source at -1, and
			// the source must be the same kind of sequence as the destination.
			TInt newidx = ps.PeekOp(-2) as TInt;
			if (newidx == null) throw new Stop(PostScriptError.typecheck, "putinterval => index must be an integer");
			int idx = newidx.IntValue;
			if (ps.PeekOp(-3) is TArray)
			{
				TArray dstArray = TArray.Cast(ps.PeekOp(-3));
				TArray srcArray = TArray.Cast(ps.PeekOp(-1));
				int len = srcArray.Length;
				// Copies element by element into the destination, starting at idx. A source of
				// length 3 and idx 2 writes positions 2, 3 and 4.
				for (int i = 0; i < len; i++)
				{
					dstArray.Put(idx + i, srcArray.Get(i));
				}
			}
			else if (ps.PeekOp(-3) is TString)
			{
				TString dstString = TString.Cast(ps.PeekOp(-3));
				TString srcString = TString.Cast(ps.PeekOp(-1));
				int len = srcString.Length;
				for (int i = 0; i < len; i++)
				{
					dstString.Put(idx + i, srcString.Get(i));
				}
			}
			else
			{
				throw new Stop(PostScriptError.typecheck, "putinterval => sequence must be string or array");
			}
			// All three operands are popped only after the copy finishes.
			ps.PopOp(3);
		}

		// token - read token from file or string
		//
		// file token object true -- token returns true
		// EOF is
		// string token post substring true -- when string (of unknown length) is non-empty and begins with non-empty token
		// file EOF is
		// string token "" false
		//
		internal static void token(ExecutionContext ps)
		{
			TAny data = ps.PeekOp(-1);
			// The operand is popped before reading, so each branch pushes only its own results.
			ps.PopOp(1);
			Tokenizer tok = new Tokenizer();

			if (data is TString)
			{
				// ReadObject receives the clone, and that same clone is pushed beneath the token
				// as the remaining string.
				TString str = (TString)data.Clone();
				TAny res = tok.ReadObject(ps, str);
				// A null result means no token could be read. In that case only false is pushed.
				if (res != null)
				{
					ps.PushOp(str);
					ps.PushOp(res);
					ps.PushOp(new TBool(true));
				}
				else
				{
					ps.PushOp(new TBool(false));
				}
			}
			else if (data is TFile)
			{
				TFile file = (TFile)data;
				// For a file, the file object itself is passed to ReadObject, and only the token
				// and true are pushed on success.
				TAny res = tok.ReadObject(ps, file);
				if (res != null)
				{
					ps.PushOp(res);
					ps.PushOp(new TBool(true));
				}
				else
				{
					ps.PushOp(new TBool(false));
				}
			}
		}


		internal static void internaldict(ExecutionContext ps)
		{
			// The top integer must equal this fixed value, or invalidaccess is raised and the
			// operand stays on the stack.
			if (ps.ReadInt(-1) != 1183615869) throw new Stop(PostScriptError.invalidaccess, "internaldict => Wrong  password to access internal dictionary");
			ps.PopOp(1);
			// The dictionary pushed is the one held on the Interpreter, not one taken from the
			// dictionary stack.
			ps.PushOp(ps.Interpreter.internaldict);
		}

		internal static void undef(ExecutionContext ps)
		{
			TDict d = TDict.Cast(ps.PeekOp(-2));
			TAny key = ps.PeekOp(-1);
			// Removing a key that is absent does nothing and raises no error, so undef of a
			// missing key just pops its operands.
			if (d.Hashtable.ContainsKey(key))
			{
				d.Hashtable.Remove(key);
			}
			ps.PopOp(2);
		}


		/// <summary>
		/// Register opearator functions
		/// </summary>
		/// <param name="i"></param>
		internal static void Register(Interpreter i)
		{
			// Every operator above is registered by name on the interpreter. The names "]" and
			// ">>" are bound to _arraycreate and _dictcreate, which build an array or a dictionary
			// from the items above a mark.
			i.RegisterSystemOp("def", new OperandDelegate(def));
			i.RegisterSystemOp("array", new OperandDelegate(array));
			i.RegisterSystemOp("length", new OperandDelegate(length));
			i.RegisterSystemOp("dict", new OperandDelegate(dict));
			i.RegisterSystemOp("dictstack", new OperandDelegate(dictstack));
			i.RegisterSystemOp("astore", new OperandDelegate(astore));
			i.RegisterSystemOp("maxlength", new OperandDelegate(maxlength));
			i.RegisterSystemOp("begin", new OperandDelegate(begin));
			i.RegisterSystemOp("end", new OperandDelegate(end));
			i.RegisterSystemOp("]", new OperandDelegate(_arraycreate));
			i.RegisterSystemOp("load", new OperandDelegate(load));
			i.RegisterSystemOp("where", new OperandDelegate(where));
			i.RegisterSystemOp("cleardictstack", new OperandDelegate(OpStringDictArray.cleardictstack));
			i.RegisterSystemOp("get", new OperandDelegate(get));
			i.RegisterSystemOp("put", new OperandDelegate(put));
			i.RegisterSystemOp("aload", new OperandDelegate(aload));
			i.RegisterSystemOp("store", new OperandDelegate(store));
			i.RegisterSystemOp("known", new OperandDelegate(known));
			i.RegisterSystemOp("search", new OperandDelegate(search));
			i.RegisterSystemOp("anchorsearch", new OperandDelegate(anchorsearch));
			i.RegisterSystemOp("countdictstack", new OperandDelegate(countdictstack));
			i.RegisterSystemOp("string", new OperandDelegate(_string));
			i.RegisterSystemOp("currentdict", new OperandDelegate(currentdict));
			i.RegisterSystemOp("getinterval", new OperandDelegate(getinterval));
			i.RegisterSystemOp("putinterval", new OperandDelegate(putinterval));
			i.RegisterSystemOp("token", new OperandDelegate(token));
			i.RegisterSystemOp("internaldict", new OperandDelegate(internaldict));
			i.RegisterSystemOp(">>", new OperandDelegate(OpStringDictArray._dictcreate));
			i.RegisterSystemOp("undef", new OperandDelegate(undef));
		}
	}

}
