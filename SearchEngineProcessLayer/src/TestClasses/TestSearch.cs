/*
 * Declares the internal class TestSearch, which has no members.
 */
using SearchEngineProcessLayer.RawFileAccess.QCCalculations;
namespace SearchEngineProcessLayer.TestClasses {
    class TestSearch {


    }
}
