using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Client.Helpers
{
	/// <summary>
	/// Представляет результат одного правила валидации.
	/// </summary>
	internal class RuleResult
	{
		private readonly bool _isValid;
		private readonly IEnumerable<string> _errors;

		/// <summary>
		/// One shared empty array, so valid results report no errors without allocating.
		/// </summary>
		private static readonly string[] s_emptyErrors = new string[0];
		private static readonly RuleResult s_valid = new RuleResult();

		/// <summary>
		/// Проверка прошла успешно.
		/// </summary>
		/// <returns>Правило выполнено.</returns>
		public RuleResult()
		{
			_isValid = true;
			_errors = s_emptyErrors;
		}

		/// <summary>
		/// Проверка не прошла.
		/// </summary>
		/// <param name="error">Ошибка.</param>
		public RuleResult(string error)
		{
			// A failed result must carry a message. _isValid is never set here and keeps its
			// default of false.
			if (error == null)
			{
				throw new ArgumentNullException();
			}

			_errors = new[] { error };
		}

		/// <summary>
		/// возвращает успешно выполненый результат.
		/// </summary>
		public static RuleResult Valid
		{
			// One shared instance, reused because its readonly fields never change.
			get { return s_valid; }
		}

		/// <summary>
		/// Указывает является ли результат валидным.
		/// </summary>
		public bool IsValid
		{
			get { return _isValid; }
		}

		/// <summary>
		/// Ошибки результата.
		/// </summary>
		public IEnumerable<string> Errors
		{
			get { return _errors; }
		}
	}
}
