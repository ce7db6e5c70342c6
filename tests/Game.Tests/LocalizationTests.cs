using I2.Loc;
using Xunit;

// The localization reader: record splitters, CSV readers, text assets read line by line.
public class LocalizationTests
{
	[Fact]
	public void TheRecordSplittersReadEveryRecordAndColumn()
	{
		string[][] records = { new[] { "1", "2" }, new[] { "3" } };
		Assert.Equal(records, LocalizationReader.SplitRoomRecords("1ar-QA2RealTimeEventListenerHelper#InternalOnRoomStatusChangedCallback3"));
		Assert.Equal(records, LocalizationReader.SplitAdRecords("1com.google.android.gms.ads.AdRequest2Nick3"));
		Assert.Equal(records, LocalizationReader.SplitWorkerRecords("1No worker/Employ2Zwiększenie jakości stanowisk - permanentnie3"));
		Assert.Equal(records, LocalizationReader.SplitNameRecords("1Moore2Luis3"));
		Assert.Equal(records, LocalizationReader.SplitWageRecords("1Wages2TurnBasedMultiplayer3"));
	}
}
