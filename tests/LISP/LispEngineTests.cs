/*
 * Checks the LISP engine by running source text through LispEngine.DoString and comparing the
 * returned .NET value, or its printed form from Prin1String, with the expected one. Integers come
 * back as int, reals as double, strings as string and nil as null. Printed lists show symbols in
 * upper case and strings in quotes. The error tests keep one engine across several DoString calls.
 * This checks that after a LispException the engine still evaluates, its exec stack is empty and
 * the *error* hook got the message.
 */
using DORROTRA.ILISP;
using Xunit;

namespace Tests.LISP
{
    public class LispEngineTests
    {
        /// <summary>
        /// A new engine for each call keeps symbols and functions from leaking between tests; it is
        /// disposed once the last form's value is returned.
        /// </summary>
        static object Run(string src)
        {
            using (var L = new LispEngine())
                return L.DoString(src, "test");
        }

        /// <summary>
        /// Printing gives the form the reader takes back, so lists and symbols can be compared as
        /// text.
        /// </summary>
        static string Show(string src)
        {
            return LispEngine.Prin1String(Run(src));
        }

        [Fact]
        public void DoStringEvaluatesTypedExpressionAndReturnsLastForm()
        {
            // The value of the last form is returned: 1 + 2 × 3 stays an int 7, while adding the
            // real 2.5 to a = 1 gives the double 3.5.
            Assert.Equal(7, Run("(+ 1 (* 2 3))"));
            Assert.Equal(3.5, Run("(setq a 1) (+ a 2.5)"));
        }

        [Fact]
        public void DefunLocalsAreRestoredAndLambdasGetListElementsUnevaluated()
        {
            // Names after the slash are locals: setq inside f sets its own x, so (f 3) gives 6
            // while the global x is still 5 afterwards.
            Assert.Equal("(6 5)", Show("(setq x 5) (defun f (a / x) (setq x a) (* x 2)) (list (f 3) x)"));
            Assert.Equal("(1 4 9)", Show("(mapcar (lambda (n) (* n n)) (list 1 2 3))"));
            // A quoted symbol works as the function, and the quoted sublists reach car as they
            // are.
            Assert.Equal("(1 3)", Show("(mapcar 'car '((1 2) (3 4)))"));
            // The comparator returns a number, and a negative value puts p first: (2 b) against (1
            // a) gives 1, so the result is in ascending order of the first element.
            Assert.Equal("((1 A) (2 B))", Show("(sort '((2 b) (1 a)) (lambda (p q) (- (car p) (car q))))"));
        }

        [Fact]
        public void CondAndIfTakeOnlyTheChosenBranch()
        {
            // The last clause calls an undefined function, so the test passes only if the matching
            // second clause ends the search.
            Assert.Equal("b", Run("(cond ((= 1 2) \"a\") ((< 1 2) \"b\") (t (undefined-fn)))"));
            Assert.Equal(2, Run("(if nil (undefined-fn) 2)"));
            // With no else branch, a false test gives nil, which comes back as null.
            Assert.Null(Run("(if (> 1 2) 1)"));
        }

        [Fact]
        public void ListFunctions()
        {
            Assert.Equal("(3 2 1)", Show("(reverse (append '(1) '(2 3)))"));
            Assert.Equal("(B . 2)", Show("(assoc 'b (list (cons 'a 1) (cons 'b 2)))"));
            Assert.Equal(3, Run("(nth 2 '(1 2 3))"));
            Assert.Equal(3, Run("(length '(a b c))"));
            // member returns the tail from the match, so its cdr is (2 3).
            Assert.Equal("(2 3)", Show("(cdr (member 1 '(1 2 3)))"));
        }

        [Fact]
        public void StringNumberConversions()
        {
            Assert.Equal(42, Run("(atoi \"42\")"));
            // atof reads the leading number and ignores the trailing unit text.
            Assert.Equal(3.5, Run("(atof \"3.5mm\")"));
            Assert.Equal("1.500", Run("(rtos 1.5 3 t)"));
            Assert.Equal("x7", Run("(strcat \"x\" (itoa 7))"));
            // substr counts from 1: start 2, length 3 of "abcdef" gives "bcd".
            Assert.Equal("bcd", Run("(substr \"abcdef\" 2 3)"));
        }

        /// <summary>
        /// A line end inside a string is one CR LF, from a script with CR-LF line ends too (it
        /// read as CR CR LF, and so the NC text written from it).
        /// </summary>
        [Fact]
        public void AStringsLineEndIsOneCrLfWhateverTheScriptsLineEnds()
        {
            // The first LISP string holds a raw CR LF and the second a raw LF; both read as one CR
            // LF in the result.
            Assert.Equal("%\r\nO1\r\nO2", Run("(strcat \"%\r\nO1\" \"\n\" \"O2\")"));
        }

        [Fact]
        public void DottedPairTailsCountForEqualAndLastOfOneIsNil()
        {
            // equal compares the tails of dotted pairs, so (a . 1) and (a . 2) differ, and (1 . 2)
            // differs from (1), whose tail is nil; member uses the same test and returns the tail
            // starting at the equal pair.
            Assert.Equal("(nil T nil ((1 . 2)))", Show("(list (equal (cons 'a 1) (cons 'a 2)) (equal (cons 'a 1) (cons 'a 1)) (equal (cons 1 2) (list 1)) (member (cons 1 2) (list (cons 1 3) (cons 1 2))))"));
            Assert.Null(Run("(last (cons 1 2))"));
        }

        [Fact]
        public void StrsubCountsZeroAndNegativePositionsFromTheLastCharacter()
        {
            // A start of 0 is the last character and -1 the one before it, so -1 gives "ef"; a
            // length of 0 runs to the end and -1 stops one short, giving "abcde".
            Assert.Equal("(\"ef\" \"f\" \"abcde\" \"abcdef\")", Show("(list (strsub \"abcdef\" -1) (strsub \"abcdef\" 0) (strsub \"abcdef\" 1 -1) (strsub \"abcdef\" 1 0))"));
        }

        [Fact]
        public void WcmatchBackquoteMakesCommaAndWildcardsLiteral()
        {
            // Escaped, the comma matches only a comma instead of splitting the pattern, and * and
            // # match only themselves, so "axb" and "a1" fail.
            Assert.Equal("(T T nil T nil)", Show("(list (wcmatch \"a,b\" \"a`,b\") (wcmatch \"a*b\" \"a`*b\") (wcmatch \"axb\" \"a`*b\") (wcmatch \"a#\" \"a`#\") (wcmatch \"a1\" \"a`#\"))"));
        }

        [Fact]
        public void FuntostrGivesSourceThatDefinesTheSameFunction()
        {
            Assert.Equal("(DEFUN FF (A / B) (SETQ B (+ A 1)) (* B 2))", Run("(defun ff (a / b) (setq b (+ a 1)) (* b 2)) (funtostr ff)"));
            // Reading the text back redefines ff, and (ff 3) gives (3 + 1) × 2 = 8.
            Assert.Equal(8, Run("(defun ff (a / b) (setq b (+ a 1)) (* b 2)) (dostring (funtostr ff)) (ff 3)"));
        }

        [Fact]
        public void QuoteReadsAsTheQuoteSymbolSoQuotedFormsPrintAndReadBack()
        {
            // 'a inside a quoted list is kept as the list (QUOTE A), which prints and reads back
            // the same.
            Assert.Equal("(QUOTE A)", Show("(car '('a))"));
            Assert.Equal("A", Show("(defun f () 'a) (dostring (funtostr f)) (f)"));
        }

        [Fact]
        public void AFailedDostringLeavesTheCallersFramesInOrder()
        {
            using (var L = new LispEngine())
            {
                // The error reported is from (car 2), which runs after the inner dostring's
                // failure, so that failure did not end the evaluation; the backtrace lists the
                // innermost frame first and the outer frames in order behind it.
                var e = Assert.Throws<LispException>(() => L.DoString("(progn (list (dostring \"(car 1)\" 'x) (car 2)))", "t"));
                Assert.Matches(@"in \(CAR 2\)\s+in \(LIST .*\s+in \(PROGN ", e.Message);
            }
        }

        [Fact]
        public void ErrorsThrowLispExceptionCallTheErrorHookAndLeaveEngineUsable()
        {
            using (var L = new LispEngine())
            {
                var e = Assert.Throws<LispException>(() => L.DoString("(undefined-fn 1)", "t"));
                Assert.Contains("No function definition", e.Message);
                // Too few or too many arguments and unbalanced parentheses each give their own
                // message, and the same engine is reused after each failure.
                Assert.Contains("Too few", Assert.Throws<LispException>(() => L.DoString("((lambda (a b) a) 1)", "t")).Message);
                Assert.Contains("Too many", Assert.Throws<LispException>(() => L.DoString("(car '(1) 2)", "t")).Message);
                Assert.Contains("Missing end parenthesis", Assert.Throws<LispException>(() => L.DoString("(+ 1 2", "t")).Message);
                Assert.Contains("Start parenthesis expected", Assert.Throws<LispException>(() => L.DoString(") 1", "t")).Message);
                // The hook saves its message in the global got, which the indexer reads after the
                // failing call.
                L.DoString("(defun *error* (m) (setq got m))", "t");
                Assert.Throws<LispException>(() => L.DoString("(strcat \"a\" 1)", "t"));
                Assert.StartsWith("Bad argument type: STRING expected", (string)L["got"]);
                Assert.Empty(L.ExecStack);
                Assert.Equal(3, L.DoString("(+ 1 2)", "t"));
            }
        }

        /// <summary>
        /// An error inside the *error* hook is thrown as it is, the hook having run once (it was
        /// handed to the hook again, and so on, until the stack overflowed).
        /// </summary>
        [Fact]
        public void AnErrorInsideTheErrorHookIsNotHandedToTheHookAgain()
        {
            using (var L = new LispEngine())
            {
                // The hook counts its calls in n and then fails itself, since car of the message
                // string is a type error.
                L.DoString("(setq n 0) (defun *error* (m) (setq n (+ n 1)) (car m))", "t");
                Assert.Contains("LIST expected, got STR", Assert.Throws<LispException>(() => L.DoString("(car 2)", "t")).Message);
                Assert.Equal(1, L["n"]);
            }
        }

        /// <summary>
        /// Closing nil (a file that failed to open) is a LISP error, FILE expected (it was a .NET
        /// ArgumentNullException, which passed the *error* hook by).
        /// </summary>
        [Fact]
        public void CloseOfNilIsALispError()
        {
            Assert.Contains("FILE expected", Assert.Throws<LispException>(() => Run("(close nil)")).Message);
        }

        /// <summary>
        /// An error in sort's comparator is that LISP error (List.Sort's InvalidOperationException
        /// "Failed to compare two elements" came out in its place).
        /// </summary>
        [Fact]
        public void AnErrorInSortsComparatorIsThatLispError()
        {
            // The comparator returns a string where a number is expected.
            Assert.Contains("expects number", Assert.Throws<LispException>(() => Run("(sort '(2 1) (lambda (a b) \"x\"))")).Message);
        }

        [Fact]
        public void CallFromCSharpReachesLispAndBuiltinFunctions()
        {
            using (var L = new LispEngine())
            {
                L.DoString("(defun twice (s) (strcat s s))", "t");
                // Call passes .NET values as arguments to a LISP function and returns its result;
                // built-in functions are reached by name the same way.
                Assert.Equal("abab", L.Call("twice", "ab"));
                Assert.Equal(5, L.Call("+", 2, 3));
                Assert.Throws<LispException>(() => L.Call("nothing-here"));
            }
        }
    }
}
