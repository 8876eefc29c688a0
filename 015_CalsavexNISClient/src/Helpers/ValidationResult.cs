using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Client.Helpers
{
/// <summary>
/// Представляет результат проверки valid.
/// </summary>
internal class ValidationResult
{
	private readonly List<string> _errors;

	/// <summary>
	/// Результат без ошибок.
	/// </summary>
	public ValidationResult()
	{
		_errors = new List<string>();
	}

	/// <summary>
	/// Результат валидации.
	/// </summary>
	/// <param name="errors">Ошибки.</param>
	public ValidationResult(IEnumerable<string> errors)
	{
		// Copies the errors, so later changes to the source sequence do not affect this result. A
		// null sequence throws.
		_errors = new List<string>(errors);
	}

	/// <summary>
	/// Errors.
	/// </summary>
	public IEnumerable<string> Errors
	{
		get { return _errors; }
	}

	/// <summary>
	/// Is valid.
	/// </summary>
	public bool IsValid
	{
		// Validity comes from the list itself, so adding any error makes the result invalid.
		get { return _errors.Count == 0; }
	}

	/// <summary>
	/// Add errors.
	/// </summary>
	/// <param name="errors">Ошибки.</param>
	internal void AddErrors(IEnumerable<string> errors)
	{
		// Duplicates are kept, and an empty sequence leaves IsValid unchanged.
		_errors.AddRange(errors);
	}
}

/// <summary>
/// Представляет правило, которое следует выполнить.
/// Правило может быть общим, или свойство-специфичным.
/// Ассоциируется с типом модели представления.
/// </summary>
internal class ValidationRule
{
	private readonly string _propertyName;
	private readonly Func<RuleResult> _validate;

	/// <summary>
	/// Проверка конкретного свойства.
	/// </summary>
	/// <param name="propertyName">Имя проверяемого свойства.</param>
	/// <param name="validate">Функция проверки.</param>
	public ValidationRule(string propertyName, Func<RuleResult> validate)
	{
		// Only validate is required. propertyName may be null.
		if (validate == null)
		{
			throw new ArgumentNullException("validate");
		}

		_validate = validate;
		// Null is stored as an empty string, which marks a rule for the whole model rather than
		// one property.
		_propertyName = propertyName == null ? string.Empty : propertyName;
	}

	/// <summary>
	/// Имя свойства, или пустая строка, если проверяется модель целиком.
	/// </summary>
	public string PropertyName
	{
		get { return _propertyName; }
	}

	/// <summary>
	/// Метод выполняющий проверку.
	/// </summary>
	public Func<RuleResult> Validate
	{
		get { return _validate; }
	}
}
}
