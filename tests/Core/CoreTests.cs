/*
 * Unit tests for framework helpers that need no server: stream hashing, RSA key creation and
 * encryption, zip creation and extraction, RTF to plain text, and multi-word search over
 * collections.
 */
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Tools;
using Xunit;

namespace Tests.Core;

public class CoreTests
{
    [Fact]
    public async Task Hasher_Sha256_MatchesKnownDigest_AndRestoresPosition()
    {
        using var stream = new MemoryStream(Encoding.ASCII.GetBytes("abc"));
        // Moves the position away from the start before hashing, so the test checks the digest and
        // also that the helper puts the position back where the caller left it.
        stream.Position = 2;
        var hash = await stream.GetSha256HashFromStreamAsync();
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", hash);
        Assert.Equal(2, stream.Position);
        using var other = new MemoryStream(Encoding.ASCII.GetBytes("abd"));
        Assert.NotEqual(hash, await other.GetSha256HashFromStreamAsync());
    }

    [Fact]
    public void RSAHelper_WhatThePublicKeyEncrypts_ThePrivateKeyDecrypts()
    {
        // Round trip with a newly created 2048-bit pair. The public key encrypts, the private key
        // decrypts, and decrypting with the public key alone must throw a cryptographic exception.
        RSAHelper.CreateNewKeys(out var publicKey, out var privateKey, 2048);
        using var pub = RSAHelper.BuildFromXmlString(publicKey);
        using var priv = RSAHelper.BuildFromXmlString(privateKey);
        var cipher = RSAHelper.Encrypt<string>(pub, "mot de passe é");
        Assert.NotEqual("mot de passe é", cipher);
        Assert.Equal("mot de passe é", RSAHelper.Decrypt<string>(priv, cipher));
        Assert.ThrowsAny<CryptographicException>(() => RSAHelper.Decrypt<string>(pub, cipher));
        // Too long for OAEP: refused, never sent in clear.
        Assert.Throws<CryptographicException>(() => RSAHelper.Encrypt<string>(pub, new string('x', 500)));
    }

    [Fact]
    public void ZipTools_CompressFiles_ThenExtract_GivesTheSameFiles()
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "a.txt"), "premier");
        File.WriteAllBytes(Path.Combine(dir, "b.bin"), new byte[] { 1, 2, 3 });
        var zip = Path.Combine(dir, "out.zip");
        // absent.txt is listed but was never written; the test expects it to be left out of the
        // archive while the other two files are still stored.
        ZipTools.CompressFiles(dir, new[] { "a.txt", "b.bin", "absent.txt" }, zip);
        var outDir = Path.Combine(dir, "out");
        ZipTools.ExtractZipFile(zip, outDir);
        Assert.Equal("premier", File.ReadAllText(Path.Combine(outDir, "a.txt")));
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(outDir, "b.bin")));
        Assert.False(File.Exists(Path.Combine(outDir, "absent.txt")));
        // A folder entry is created, not written as a file, and the extraction goes on.
        var folderZip = Path.Combine(dir, "folder.zip");
        using (var archive = ZipFile.Open(folderZip, ZipArchiveMode.Create))
        {
            archive.CreateEntry("dossier/");
            using var writer = new StreamWriter(archive.CreateEntry("dossier/c.txt").Open());
            writer.Write("contenu");
        }
        ZipTools.ExtractZipFile(folderZip, Path.Combine(dir, "folderOut"));
        Assert.Equal("contenu", File.ReadAllText(Path.Combine(dir, "folderOut", "dossier", "c.txt")));
    }

    [Fact]
    public void RtfExtensions_FindAndExtractTheVisibleText()
    {
        // The sample holds a font table, a color table, bold switches, an escaped accented
        // character and an ignorable generator group. Only the text outside the tables and the
        // ignorable group should come out.
        const string rtf = @"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0 Arial;}}{\colortbl;\red255\green0\blue0;}\f0\fs20 Bonjour \b le\b0  monde\par Caf\'e9{\*\generator Riched20;}}";
        Assert.True(RtfExtensions.HasContent(rtf));
        var text = rtf.ToPlainText();
        Assert.Contains("Bonjour le monde", text);
        Assert.Contains("Café", text);
        Assert.DoesNotContain("Arial", text);
        Assert.DoesNotContain("Riched20", text);
        // A document that has only a font table and a paragraph mark counts as having no content.
        Assert.False(RtfExtensions.HasContent(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\par }"));
        // Picture data inside its group is dropped, leaving only the text that follows the group.
        Assert.Equal("Texte", @"{\rtf1\ansi{\pict\pngblip 89504e47}Texte}".ToPlainText());
        // The second converter is compared after normalising line endings and trimming the end, so
        // only the break between the two lines matters.
        Assert.Equal("Bonjour le monde\r\nCafé".ReplaceLineEndings(), RtfExtensions.ToPlainTextWithRtfSharp(rtf).ReplaceLineEndings().TrimEnd());
    }

    private record Person(string FirstName, string LastName, string City);

    [Fact]
    public void CollectionSearch_KeepsItemsMatchingEveryWord_IgnoringCaseAndAccents()
    {
        var people = new[]
        {
            new Person("Hélène", "Martin", "Lyon"),
            new Person("Helene", "Durand", "Paris"),
            new Person("Paul", "Martin", "Paris"),
        };
        // Every word must match, and case and accents are ignored. The unaccented first name
        // matches both spellings, and the city word keeps only the second person. A blank term
        // keeps all three.
        Assert.Equal(new[] { "Durand" }, people.FilterList("helene paris").Select(p => p.LastName));
        Assert.Equal(new[] { "Martin" }, people.FilterWithText(p => $"{p.FirstName} {p.LastName} {p.City}", "MARTIN lyon").Select(p => p.LastName));
        Assert.Equal(3, people.FilterList("  ").Count());
    }
}
