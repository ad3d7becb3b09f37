/*
 * Fills the wiki export template with forty values, v0 to v39, and checks the table shape. Value 0
 * holds player one's name and value 1 his flag code; values 20 and 21 hold the same for player
 * two.
 */
using System.Linq;
using FourteenOneEngine;
using FourteenOneEngine.Resources;
using Xunit;

namespace FourteenOne.Tests
{
	public class ExportTemplateTests
	{
		[Fact]
		public void WikiSummaryTemplateTakesBothPlayersFigures()
		{
			string template = ExportTemplates.Instance.ExportTemplateContents[ControlBoardViewModel.WIKI_TEMPLATE_RESOURCE_NAME];
			// A template that used an index above 39 would make string.Format throw a
			// FormatException.
			object[] figures = Enumerable.Range(0, 40).Select(i => (object)("v" + i)).ToArray();

			string summary = string.Format(template, figures);

			Assert.StartsWith("{| class=\"wikitable\"", summary);
			Assert.Contains("! {{flagicon|v1}} v0", summary);
			Assert.Contains("! {{flagicon|v21}} v20", summary);
			Assert.Contains("| v19 || v39", summary);
			Assert.EndsWith("|}\n", summary);
		}
	}
}
