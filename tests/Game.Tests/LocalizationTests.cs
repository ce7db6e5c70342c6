/*
 * Checks the static LocalizationReader helpers against small inputs built in the test. Each record
 * splitter and CSV reader must turn its own format into the same jagged array of strings. The
 * text-asset readers are fed TextAsset objects made in memory, and the term-symbol step edits a
 * string in place.
 */
using System.Text;
using I2.Loc;
using UnityEngine;
using Xunit;

// The localization reader: record splitters, CSV readers, text assets read line by line.
public class LocalizationTests
{
	/// <summary>
	/// Puts the UTF-8 bytes of the text into a new TextAsset by setting its bytes property through
	/// reflection, so the asset readers run without any file.
	/// </summary>
	static TextAsset Asset(string text)
	{
		TextAsset asset = new TextAsset();
		typeof(TextAsset).GetProperty("bytes").SetValue(asset, Encoding.UTF8.GetBytes(text));
		return asset;
	}

	[Fact]
	public void TheRecordSplittersReadEveryRecordAndColumn()
	{
		string[][] records = { new[] { "1", "2" }, new[] { "3" } };
		// In each input the text between "1" and "2" splits columns and the text between "2" and
		// "3" splits records, giving two records with the first holding two columns.
		Assert.Equal(records, LocalizationReader.SplitRoomRecords("1ar-QA2RealTimeEventListenerHelper#InternalOnRoomStatusChangedCallback3"));
		Assert.Equal(records, LocalizationReader.SplitAdRecords("1com.google.android.gms.ads.AdRequest2Nick3"));
		Assert.Equal(records, LocalizationReader.SplitWorkerRecords("1No worker/Employ2Zwiększenie jakości stanowisk - permanentnie3"));
		Assert.Equal(records, LocalizationReader.SplitNameRecords("1Moore2Luis3"));
		Assert.Equal(records, LocalizationReader.SplitWageRecords("1Wages2TurnBasedMultiplayer3"));
	}

	[Fact]
	public void TheCsvReadersGiveARowForEachLine()
	{
		string[][] rows = { new[] { "a", "42" }, new[] { "c", "d" } };
		Assert.Equal(rows, LocalizationReader.ReadMarkedCSV("a,42\nc,d"));
		Assert.Equal(rows, LocalizationReader.ReadMarkedCSVRows("a,42\nc,d"));
		Assert.Equal(rows, LocalizationReader.ReadPlusCSV("a,42\nc,d"));
		Assert.Equal(rows, LocalizationReader.ReadPlusCSVRows("a,42\nc,d"));
	}

	[Fact]
	public void TextAssetsAreReadWhateverTheirLinesEndWithOrKeysHold()
	{
		Assert.Equal(new[] { "title" }, LocalizationReader.ReadProductAsset(Asset("titleCrashlyticsHello\nno term here")).Keys);
		Assert.Equal(new[] { "a$bc", "d" }, LocalizationReader.ReadPlaneAsset(Asset("a$b$crecipientEndpointIdsone \ndrecipientEndpointIdstwo")).Keys);
		LocalizationReader.ReadParenLine("key00value (note)", out _, out _, out _, out string comment, out _);
		Assert.Empty(comment);
		string text = "a?b?c";
		LocalizationReader.CollapseTermSymbols(ref text);
		Assert.Equal("a?bc", text);
	}
}
