/*
 * Checks that MainViewModel's Payroll text is rebuilt after the selected job changes and after the
 * selected person's last name is edited.
 */
using DataBinderSample.ViewModels;
using NUnit.Framework;

namespace Tests
{
    /// <summary>
    /// The sample's payroll, through MainViewModel as MainWindow creates it.
    /// </summary>
    [TestFixture]
    public sealed class MainViewModelTests
    {
        [Test]
        public void Payroll_Follows_Selected_Job_And_Selected_Person_Name()
        {
            var viewModel = new MainViewModel();
            Assert.AreEqual("Payroll for Qwerty Zuiop:\r\nProgrammer: Month: 6000 - Year: 72000", viewModel.Payroll);

            // Jobs[2] is expected to be the manager job at 10000 a month, so the year reads 12
            // times that, 120000, as 6000 gave 72000.
            viewModel.SelectedJob = viewModel.Jobs[2];
            viewModel.SelectedPerson.LastName = "Smith";

            Assert.AreEqual("Payroll for Qwerty Smith:\r\nManager: Month: 10000 - Year: 120000", viewModel.Payroll);
        }
    }
}
