/*
 * Implements a generic shunting-yard conversion from infix to postfix, then evaluates the postfix
 * form on a value stack. Tokens are classified only by which of IValue, IOperator or IBracket they
 * implement; other tokens are skipped but still counted in positions. IsValid chains both steps
 * and uses the indexes list, which records each postfix token's infix position, to turn an
 * evaluation error's postfix position back into an infix one. Failures return false with an Error
 * holding the token, its position and the kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Calsavex.NIS.Common
{
	public class Evaluator<TToken, TResult>
	{
		public interface IBracket
		{
			bool IsOpening { get; }
		}
		public interface IOperator
		{
			bool IsLeftAssociative { get; }
			int Precedence { get; }
			int Operands { get; }
			TResult Calculate(TResult[] operands);
		}
		public interface IValue
		{
			TResult Value { get; }
		}
		public enum ErrorType
		{
			Success,
			MismatchedBracket,
			BracketOverflow,
			OperandUnderflow,
			OperandOverflow
		}
		public struct Error
		{
			/// <summary>
			/// Being the default struct, Success has ErrorType.Success, TokenIndex 0 and a default
			/// Token.
			/// </summary>
			public static readonly Error Success;
			public readonly TToken Token;
			public readonly int TokenIndex;
			public readonly ErrorType ErrorType;
			public Error(TToken token, int tokenIndex, ErrorType errorType)
			{
				Token = token;
				TokenIndex = tokenIndex;
				ErrorType = errorType;
			}
		}
		/// <summary>
		/// Pairs a stacked token with its infix position so the position can be appended to indexes
		/// when the token is popped.
		/// </summary>
		private struct Entry
		{
			public readonly TToken Token;
			public readonly int Index;
			public Entry(TToken token, int index)
			{
				Token = token;
				Index = index;
			}
		}
		/// <summary>
		/// Fills from the back so operands[0] is the earliest pushed value, the left operand: after
		/// pushing 5 then 2, a binary operator gets [5, 2]. The buffer is replaced only when too
		/// short.
		/// </summary>
		private static TResult[] GetOperands(Stack<TResult> values, int count, TResult[] operands)
		{
			if (operands.Length < count)
			{
				operands = new TResult[count];
			}
			for (int i = count - 1; i >= 0; i--)
			{
				operands[i] = values.Pop();
			}
			return operands;
		}
		/// <summary>
		/// When indexes is null a local list is used, so the caller sees no positions.
		/// bracketNestingLevel is the deepest allowed bracket nesting.
		/// </summary>
		public static bool TryCreatePostfixExpression(IEnumerable<TToken> infixExpression, int bracketNestingLevel, List<int> indexes, out List<TToken> postfixExpression, out Error error)
		{
			postfixExpression = new List<TToken>();
			Stack<Entry> stack = new Stack<Entry>();
			int bracketLevel = 0;
			int tokenIndex = 0;
			if (indexes == null)
			{
				indexes = new List<int>();
			}
			foreach (TToken current in infixExpression)
			{
				if (current is IValue)
				{
					postfixExpression.Add(current);
					indexes.Add(tokenIndex);
				}
				else if (current is IOperator)
				{
					Evaluator<TToken, TResult>.ProcessOperator(current, tokenIndex, stack, indexes, postfixExpression);
				}
				else if (current is IBracket)
				{
					ErrorType errorType = Evaluator<TToken, TResult>.ProcessBracket(current, tokenIndex, stack, indexes, postfixExpression, ref bracketLevel, bracketNestingLevel);
					if (errorType != ErrorType.Success)
					{
						postfixExpression = null;
						error = new Error(current, tokenIndex, errorType);
						return false;
					}
				}
				tokenIndex++;
			}
			// Remaining operators are flushed in stack order; an opening bracket still here has no
			// closing partner.
			while (stack.Count > 0)
			{
				Entry entry = stack.Pop();
				if (entry.Token is IBracket)
				{
					postfixExpression = null;
					error = new Error(entry.Token, entry.Index, ErrorType.MismatchedBracket);
					return false;
				}
				postfixExpression.Add(entry.Token);
				indexes.Add(entry.Index);
				tokenIndex++;
			}
			error = Error.Success;
			return true;
		}
		/// <summary>
		/// Error positions here are postfix positions, not infix ones.
		/// </summary>
		public static bool TryEvaluate(IEnumerable<TToken> postfixExpression, out TResult result, out Error error)
		{
			Stack<TResult> stack = new Stack<TResult>();
			int tokenIndex = 0;
			TResult[] operands = new TResult[2];
			foreach (TToken current in postfixExpression)
			{
				if (current is IValue)
				{
					stack.Push(((IValue)current).Value);
				}
				else if (current is IOperator)
				{
					IOperator @operator = (IOperator)current;
					if (stack.Count < @operator.Operands)
					{
						result = default(TResult);
						error = new Error(current, tokenIndex, ErrorType.OperandUnderflow);
						return false;
					}
					operands = Evaluator<TToken, TResult>.GetOperands(stack, @operator.Operands, operands);
					stack.Push(@operator.Calculate(operands));
				}
				tokenIndex++;
			}
			// More than one value left means operands lacked operators, e.g. "1 2"; no single
			// token is to blame, so the index is -1.
			if (stack.Count > 1)
			{
				result = default(TResult);
				error = new Error(default(TToken), -1, ErrorType.OperandOverflow);
				return false;
			}
			// An empty expression leaves nothing to return.
			if (stack.Count == 0)
			{
				result = default(TResult);
				error = new Error(default(TToken), -1, ErrorType.OperandUnderflow);
				return false;
			}
			error = Error.Success;
			result = stack.Pop();
			return true;
		}
		public static bool IsValid(IEnumerable<TToken> infixExpression, int bracketNestingLevel, out List<TToken> postfixExpression, out Error error)
		{
			List<int> indexes = new List<int>();
			if (!Evaluator<TToken, TResult>.TryCreatePostfixExpression(infixExpression, bracketNestingLevel, indexes, out postfixExpression, out error))
			{
				return false;
			}
			TResult result;
			if (!Evaluator<TToken, TResult>.TryEvaluate(postfixExpression, out result, out error))
			{
				// A postfix position is mapped through indexes to its infix position; -1 stays as
				// is. The computed result is discarded.
				if (indexes.Count > 0 && error.TokenIndex >= 0)
				{
					error = new Error(error.Token, indexes[error.TokenIndex], error.ErrorType);
				}
				return false;
			}
			return true;
		}
		private static void ProcessOperator(TToken token, int tokenIndex, Stack<Entry> tokenStack, List<int> indexes, List<TToken> postfixExpression)
		{
			IOperator @operator = (IOperator)token;
			// Pops operators that bind at least as tightly for left-associative tokens, or
			// strictly tighter for right-associative ones, stopping at a bracket. With equal
			// precedence, "a - b + c" pops '-' at '+' and yields a b - c +, while a
			// right-associative operator stays stacked.
			while (tokenStack.Count > 0 && tokenStack.Peek().Token is IOperator && ((@operator.IsLeftAssociative && @operator.Precedence <= ((IOperator)tokenStack.Peek().Token).Precedence) || (!@operator.IsLeftAssociative && @operator.Precedence < ((IOperator)tokenStack.Peek().Token).Precedence)))
			{
				Entry entry = tokenStack.Pop();
				postfixExpression.Add(entry.Token);
				indexes.Add(entry.Index);
			}
			tokenStack.Push(new Entry(token, tokenIndex));
		}
		private static ErrorType ProcessBracket(TToken token, int tokenIndex, Stack<Entry> tokenStack, List<int> indexes, List<TToken> postfixExpression, ref int bracketLevel, int maxBracketLevel)
		{
			if (((IBracket)token).IsOpening)
			{
				// The level is raised before the check, so with a maximum of 1 the second '(' in
				// "((" reaches level 2 and gives BracketOverflow.
				bracketLevel++;
				if (bracketLevel > maxBracketLevel)
				{
					return ErrorType.BracketOverflow;
				}
				tokenStack.Push(new Entry(token, tokenIndex));
				return ErrorType.Success;
			}
			bracketLevel--;
			// Closing brackets are never pushed, so this pops everything down to the nearest
			// opening bracket; an empty stack means there is no matching opening bracket.
			while (tokenStack.Count > 0 && (!(tokenStack.Peek().Token is IBracket) || !((IBracket)tokenStack.Peek().Token).IsOpening))
			{
				Entry entry = tokenStack.Pop();
				indexes.Add(entry.Index);
				postfixExpression.Add(entry.Token);
			}
			if (tokenStack.Count == 0)
			{
				return ErrorType.MismatchedBracket;
			}
			// The opening bracket is dropped, so brackets never reach the postfix output.
			tokenStack.Pop();
			return ErrorType.Success;
		}
	}
}
