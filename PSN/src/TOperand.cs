/*
 * Represents a built-in PostScript operator as an interpreter object that pairs a name with the
 * delegate implementing it. When executed it runs the delegate against the execution context,
 * unless it is marked literal, in which case it pushes itself onto the operand stack. The name is
 * used only for output: CVSString returns it as it is, and ToString wraps it in dashes.
 */
using System;

namespace PSN
{
	/// <summary>
	/// TOperand are TAny Operands that are provided and implemented by the interpreter. These are also known as PostScript operators.
	/// Although it is possible to construct a TOperand via the TOperand(string,OperandDelegate) constructor, registering a new system operand
	/// should be done via Interpreter.RegisterSystemOp instead of using direct construction.
	/// There is no need to initialize TOperand.Literal as this TOperand constructor sets TOperand to FALSE by default.
	/// ToString returns the name of the PostScript operator that was passed to the constructor, surrounded by dashes.
	/// </summary>
	public class TOperand : TAny 
	{
		/// <summary>
		/// This is the (.Net) delegate function to be called every time that this operand appears inside a running procedure.
		/// </summary>
		OperandDelegate callback;
		/// <summary>
		/// Used only for text output; the operator runs through the callback alone.
		/// </summary>
		private string name;

		/// <summary>
		/// Contructs an operand. The callback operator is run whenever the executable name invokes this function, or
		/// when executable code is running and this operator appears.
		/// </summary>
		/// <param name="name">The name of a PostScript operator.</param>
		/// <param name="callback">A delegate function to be invoked when running the operator</param>
		public TOperand(string name, OperandDelegate callback) : base() 
		{
			// constructor
			this.callback = callback;
			this.name = name;
			// A new operator is executable, so executing it runs the callback.
			Literal = false;
		}

		/// <summary>
		/// The Exec method  does not have to be implemented for every TAny class. For example, a TInt just pushes itself on the stack
		/// in response to Exec. They only need to do different things when they are also pushed inside a procedure.
		/// In the case of TOperands, they execute the callback function provided when the TOperand was created.
		/// A literal TOperand is pushed on the operand stack instead.
		/// </summary>
		/// <param name="ps">The execution context in which the operator runs.</param>
		public override void  Exec(ExecutionContext ps)
		{
			// A literal operator is treated as data and pushed onto the operand stack as it is,
			// without running the callback.
			if (this.Literal)
			{
				// If this operator is in a literal procedure, then we shouldn't execute it just yet.
				ps.PushOp(this); 
				return ;
			}
			
			// Otherwise, call the callback function. It is important to remember that the callback
			// function's signature requires it to modify the execution context.
			callback(ps);
		} //end Exec()

		/// <summary>
		/// Clone returns a new TOperand with the same name and callback as the current one.
		/// </summary>
		/// <returns>A clone of this operator.</returns>
		public override System.Object Clone()
		{
			// The clone's Literal flag comes from the constructor, which sets it to false.
			TOperand O = new TOperand(this.name, this.callback);
			return O;
		} //end Clone()
		
		/// <summary>
		/// Converts the TAny into a string suitable for CVSString().
		/// </summary>
		/// <returns>A string suitable for the CVSString() method.</returns>
		public override string CVSString() 
		{
			return name; // Should return the name of the system Operator
		} //end CVSString()

		/// <summary>
		/// Returns a short string (like "arraytype") naming the type of the object.
		/// </summary>
		public override string TypeString 
		{
			get 
			{
				// This is the type name reported for operator objects.
				return "operatortype";
			}
		} //end property TypeString

		/// <summary>
		/// Converts the TAny into a string.
		/// </summary>
		/// <returns>A string.</returns>
		public override System.String ToString() 
		{
			// For example, an operator named add prints as -add-.
			return "-" + name + "-";
		} //end ToString()
	} //end class TOperand
} //end namespace PSN
