/*
 * Checks two parts of the saved-data layer. First, SimpleJSON parses a nested document with
 * escapes, an exponent number, a nested object, null and an empty object, and rejects three kinds
 * of malformed text. Second, SecureDataManager saves an object and reads it back after the world
 * is reset.
 */
using SecPlayerPrefs;
using SimpleJSON;
using System;
using UnityEngine;
using Xunit;

public class SavedDataTests : World
{
	[Fact]
	public void JsonParseReadsNestedDocumentAndRefusesMalformedText()
	{
		JSONNode root = JSON.Parse("{\"name\": \"Sp\\u00e9cial \\\"one\\\"\", \"items\": [1, 2.5e1, {\"ok\": true}, null], \"empty\": {}}");

		Assert.Equal("Spécial \"one\"", root["name"].Value);
		Assert.Equal(4, root["items"].Count);
		// Numbers keep their source text, so 2.5e1 is not turned into 25.
		Assert.Equal("2.5e1", root["items"][1].Value);
		Assert.Equal("true", root["items"][2]["ok"].Value);
		Assert.Equal("null", root["items"][3].Value);
		Assert.Equal(0, root["empty"].Count);
		Assert.Null(root["missing"]);

		Assert.ThrowsAny<Exception>(() => JSON.Parse("{\"a\": [1, 2}"));
		Assert.ThrowsAny<Exception>(() => JSON.Parse("{\"a\": 1} trailing"));
		Assert.ThrowsAny<Exception>(() => JSON.Parse("\"unterminated"));
	}

	[Fact]
	public void SecureDataManagerGetsSavedObjectBackAfterPrefsAreReadAgain()
	{
		SecureplayerPrefsDemoClass stats = new SecureplayerPrefsDemoClass { playID = "tester", type = 10, incremental = true };
		new SecureDataManager<SecureplayerPrefsDemoClass>("stats").Save(stats);

		Host.Reset();

		SecureplayerPrefsDemoClass back = new SecureDataManager<SecureplayerPrefsDemoClass>("stats").Get();
		Assert.Equal("tester", back.playID);
		Assert.Equal(10, back.type);
		Assert.True(back.incremental);
		Assert.False(SecurePlayerPrefs.HasKey("never saved"));
		// An unsaved key gives back an object with an empty playID, not null or an exception.
		Assert.Equal(string.Empty, new SecureDataManager<SecureplayerPrefsDemoClass>("never saved").Get().playID);
	}
}
