using SimpleJSON;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TextTests {
	[Fact]
	public void LocalePhrasesAreShownByKeyAndMissingOnesByTheirKey() {
		Engine.Reset(typeof(TextController).Assembly);
		TextController text = new GameObject("Text").AddComponent<TextController>();

		text.ParseLanguageFile(JSONNode.Parse("{\"locale_version\":\"3\",\"phrases\":{\"msg.needgold\":\"Not enough gold\",\"1.2\":\"Pikeman\"}}")["phrases"]);

		Assert.Equal("Not enough gold", text.getText("msg.needgold"));
		Assert.Equal("Pikeman", text.getText(Enums.TextType.Fraction, 2));
		Assert.Equal("msg.team.1", text.getText("msg.team.1"));
	}
}
