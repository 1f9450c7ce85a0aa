using System;
using System.Reflection;
using SportsData;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's tuning as the game loads it: every section from the shipped folder.
    /// </summary>
    public class SportsDataTuningTests
    {
        [Fact]
        public void TuningDataLoadFillsEverySectionAndLazyTuningDataReadsTheSameFolder()
        {
            string folder = GameHost.TuningFolder();
            TuningDBDocInfo docInfo = new TuningDBDocInfo();
            TuningData tuning = new TuningData();
            Assert.True(tuning.Load(folder, docInfo));

            // The folder is given without a trailing separator, as a path is usually written.
            ITuningData lazy = new LazyTuningData();
            Assert.True(lazy.Load(folder));

            foreach (var section in TuningDBDocInfo.sections)
            {
                PropertyInfo loaded = typeof(TuningData).GetProperty(section.Key);
                object value = loaded.GetValue(tuning);
                Assert.True(value != null, "TuningData.Load left section '" + section.Key + "' empty");
                Assert.IsType(section.Value, value);

                object lazyValue = typeof(ITuningData).GetProperty(section.Key).GetValue(lazy);
                Assert.True(lazyValue != null, "LazyTuningData did not read section '" + section.Key + "'");
                Assert.IsType(section.Value, lazyValue);
            }
        }
    }
}
