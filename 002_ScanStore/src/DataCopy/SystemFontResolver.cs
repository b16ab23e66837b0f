using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace DataCopy
{
    /// <summary>
    /// PDFsharp 6 (core build) finds no fonts by itself. This resolver looks for TrueType files in
    /// the system's font folders (Windows Fonts, /usr/share/fonts and the like) by file name,
    /// e.g. Arial bold is "arialbd.ttf". A missing family falls back to Liberation Sans or DejaVu
    /// Sans; a missing bold or italic face is simulated from the regular one.
    /// </summary>
    public class SystemFontResolver : IFontResolver
    {
        private static readonly string[] FallbackFamilies = { "liberationsans", "dejavusans", "arial" };
        private readonly Dictionary<string, string> _files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public SystemFontResolver()
        {
            var folders = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                "/usr/share/fonts",
                "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
            };
            foreach (var folder in folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
            {
                foreach (var file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    if (!_files.ContainsKey(name))
                        _files.Add(name, file);
                }
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var families = new[] { familyName.Replace(" ", "").ToLowerInvariant() }.Concat(FallbackFamilies);
            foreach (var family in families)
            {
                var file = Find(family, isBold, isItalic);
                if (file != null)
                    return new FontResolverInfo(file);
                file = Find(family, false, false);
                if (file != null)
                    return new FontResolverInfo(file, isBold, isItalic);
            }
            // Any font at all rather than none.
            return _files.Count > 0 ? new FontResolverInfo(_files.Values.First(), isBold, isItalic) : null;
        }

        private string Find(string family, bool isBold, bool isItalic)
        {
            string[] suffixes;
            if (isBold && isItalic)
                suffixes = new[] { "bi", "z", "-bolditalic", "-boldoblique" };
            else if (isBold)
                suffixes = new[] { "bd", "b", "-bold" };
            else if (isItalic)
                suffixes = new[] { "i", "-italic", "-oblique" };
            else
                suffixes = new[] { "", "-regular" };
            foreach (var suffix in suffixes)
            {
                string file;
                if (_files.TryGetValue(family + suffix, out file))
                    return file;
            }
            return null;
        }

        /// <summary>
        /// The face name is the font file's path.
        /// </summary>
        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
