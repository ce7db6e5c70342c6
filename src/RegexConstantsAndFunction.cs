/*
 * Checks a company name against the pattern and rejects any run of two or more spaces.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class RegexConstantsAndFunction   {

	public const int MIN_LENGTH=3;
	public const int MAX_LENGTH=16;
	/// <summary>
	/// The first character must be a letter or digit, the last character cannot be a space, and the
	/// name is at least three characters long.
	/// </summary>
	private const string PATTERN_COMPANY_NAME = @"^[0-9a-zA-Z][0-9a-zA-Z-_ ]+[0-9a-zA-Z-_]$";
	private const string nameRepeatedSpaces=@" {2,}";

	//re sprawdzająca poprawność nazwy firmy
	public static bool NameIsCorrect(string input) => new Regex(RegexConstantsAndFunction.PATTERN_COMPANY_NAME).IsMatch(input) && !new Regex(nameRepeatedSpaces).IsMatch(input);

}
