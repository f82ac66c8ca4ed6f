/*
 * Maps a file extension to Image, Son or Autre by normalising it and looking it up in two fixed
 * lists.
 */
using static DRADETO.ERP.Shared.Model.Enums.Enums;

namespace DRADETO.ERP.UI.Desktop.Extensions
{
  /// <summary>
  /// Type de fichier déduit de l'extension : image, son, sinon autre.
  /// </summary>
  public static class FileTypeHelper
  {
    private static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".gif", ".bmp", ".tif", ".tiff", ".webp", ".heic"];
    private static readonly string[] SoundExtensions = [".mp3", ".wav", ".m4a", ".ogg", ".wma", ".aac", ".flac"];

    public static FileType GetFileType(string? extension)
    {
      // The extension is accepted with or without a dot and in any case, so "JPG" and ".jpg " both
      // become ".jpg". A null or empty value gives ".", which matches neither list.
      var ext = "." + (extension ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();
      if (ImageExtensions.Contains(ext)) return FileType.Image;
      if (SoundExtensions.Contains(ext)) return FileType.Son;
      return FileType.Autre;
    }
  }
}
