/*
 * Checks the lower-level rules on the sample data: interpolation in a TransientCertainPlf, the
 * merging of several resource functions for one service, the cost penalty and service cost, an
 * item's lowest cost, and the round trip of the data file through SpaceTimeDataAdapterImpl. Each
 * load goes through Data, which reads a fresh temporary copy of the file, so changes made in one
 * test do not reach another.
 */
using System.Collections;
using OrderElicitation.DataModelAdapter;
using SpaceTime.DataModel;
using Xunit;

namespace OrderElicitation.Tests {
    public class RuleTests {
        [Fact]
        public void PlfInterpolatesAndHoldsItsEndValues() {
            TransientCertainPlf plf = new TransientCertainPlf();
            // The points are added out of x order; getX(0) being 0 shows that they are read back
            // sorted by x.
            plf.addPoint(10, 100);
            plf.addPoint(0, 0);
            plf.addPoint(20, 50);
            Assert.Equal(0, plf.getX(0));
            // From (0,0) to (10,100) the slope is 10, so x = 2.5 gives 25. From (10,100) to
            // (20,50) the slope is -5, so x = 15 gives 100 - 25 = 75.
            Assert.Equal(25, plf.getYatX(2.5), 9);
            Assert.Equal(75, plf.getYatX(15), 9);
            // Outside its points the function holds its nearest end value: 0 below x = 0 and 50
            // above x = 20.
            Assert.Equal(0, plf.getYatX(-5));
            Assert.Equal(50, plf.getYatX(99));
            // A point at an x that is already present replaces that point's y, so the size stays 3
            // and the upper end becomes 60.
            plf.addPoint(20, 60);
            Assert.Equal(3, plf.Size);
            Assert.Equal(60, plf.getYatX(30));
            TransientCertainPlf one = new TransientCertainPlf();
            // A function with a single point is constant.
            one.addPoint(4, 7);
            Assert.Equal(7, one.getYatX(0));
        }

        [Fact]
        public void ServicesWithSeveralFunctionsAreMergedIntoOne() {
            // The result is keyed by service name, with one merged function for each service that
            // has resource functions.
            Hashtable rfs = VendorsInfoUtils.unifyServices(VendorsInfoUtils.getAllServices(Data.Load()));
            Assert.Equal(2, rfs.Count);
            ResourceFunctionInfo feed = (ResourceFunctionInfo) rfs["feed"];
            // spring's steeper start is taken first, then winter's, and the sum is capped at 1
            Assert.Equal(0.3, feed.ScorePlf.getYatX(2), 9);
            Assert.Equal(0.8, feed.ScorePlf.getYatX(6), 9);
            Assert.Equal(1, feed.ScorePlf.getYatX(12), 9);
            // the merged curve runs to the sum of the functions' upper ends, 10 + 8
            Assert.Equal(18, feed.ScorePlf.getX(feed.ScorePlf.Size - 1));
            Assert.Equal("winter", feed.EventId);
            Assert.Equal(4500, feed.CostPlf.getYatX(10));
            Assert.Equal(1, ((ResourceFunctionInfo) rfs["shelter"]).ScorePlf.getYatX(5));
        }

        [Fact]
        public void CostPenaltyAndServiceCostFollowTheCurves() {
            VendorsManagerAdapter vi = Data.Load();
            // f(1000 + 4000) - f(1000) = 10 - 2
            Assert.Equal(8, VendorsInfoUtils.getCostPenalty(vi, 4000), 9);
            // one unit at the last of feed's functions
            Assert.Equal(450, VendorsInfoUtils.getServiceCost(vi, "feed"), 9);
            // water is not one of the two services with resource functions, so it gets -1.
            Assert.Equal(-1, VendorsInfoUtils.getServiceCost(vi, "water"));
        }

        [Fact]
        public void LowestCostPrefersTheStoredOneThenTheVendorsPrices() {
            // Every straw cost of 100 becomes unknown, and the test then expects NaN as straw's
            // lowest cost.
            VendorsManagerAdapter vi = Data.Load("<cost item=\"straw\">100</cost>", "<cost item=\"straw\">unknown</cost>");
            Assert.Equal(800, vi.getLowestCost("tent"));
            Assert.Equal(450, vi.getLowestCost("oats"));
            Assert.True(double.IsNaN(vi.getLowestCost("straw")));
        }

        [Fact]
        public void DataFileIsReadAndVendorsAreWrittenBack() {
            string path = Data.Copy();
            SpaceTimeDataAdapterImpl data = new SpaceTimeDataAdapterImpl(path);
            VendorsManagerAdapter vi = new VendorsManagerAdapter(data);
            Assert.Equal("500", vi.getCost("acme", "hay"));
            Assert.Equal("indefinite", vi.getCost("barn", "hay"));
            // The items come back in id order.
            Assert.Equal(new string[] {"hay", "oats"}, vi.getItemsForService("feed"));
            Assert.Equal("shelter", vi.getResourceItem("tent").serviceAt(0));
            Assert.Equal(3, vi.ResourceFunctions.Length);
            Assert.Equal(10, vi.CostFunction.getYatX(5000));
            Assert.Equal(1000, double.Parse(vi.TotalInitialCost));
            Assert.False(vi.hasCompleteVendorList());

            // These changes go only into the manager in memory. NotifyVendorElicitorDone writes
            // them, and a second adapter over the same path reads them back.
            vi.setCost("barn", "tarp", "280");
            vi.addVendor("Newco");
            vi.getVendor("Newco").addItem(vi.getResourceItem("hay"), "350");
            data.NotifyVendorElicitorDone("answers.xml");
            VendorsManagerAdapter again = new VendorsManagerAdapter(new SpaceTimeDataAdapterImpl(path));
            Assert.Equal("280", again.getCost("barn", "tarp"));
            Assert.Equal("350", again.getCost("Newco", "hay"));
            // The label with an ampersand survives being written out and read back as XML.
            Assert.Equal("Barn & Co", again.getVendor("barn").Label);

            // Wrapping the cost curve in a none element hides it from fn["cost"], so ReadPlf gets
            // null and the first function's CostPlf is null.
            Assert.Null(Data.Load("<cost>", "<none><cost>", "</cost>\n  </resourceFunction>", "</cost></none>\n  </resourceFunction>").ResourceFunctions[0].CostPlf);
            // Renaming the parameters element leaves root["parameters"] null, so every setting
            // falls back to its default.
            Parameters defaults = new SpaceTimeDataAdapterImpl(Data.Copy("<parameters ", "<unused ")).GetParameters();
            Assert.True(defaults.vendorElicitor && defaults.serviceTypeElicitor);
            Assert.Equal(50, defaults.numVendorQuestions);
            Assert.Equal(20, defaults.maxList);
        }
    }
}
