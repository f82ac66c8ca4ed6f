/*
 * Moves files between clients, a temporary directory and storage directories, with optional AES
 * encryption at rest and optional RSA-wrapped AES encryption in transit. An upload first goes
 * through ReceiveStreamAsync, which writes the decrypted bytes to a temp file plus a .hash sidecar
 * holding their MD5. AppFile_SaveAsync then matches that name and hash and calls
 * CommitTempFileAsync, which copies or encrypts the file into storage and saves its record.
 * PrepareDownloadTempFileAsync reverses this, decrypting the stored file and optionally
 * re-encrypting it for the caller.
 */
using Fenvanex.Framework.Net.Core.Helpers;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.Base;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.Core.Model.Service;
using Fenvanex.Framework.Net.Core.Tools;
using Fenvanex.Framework.Net.Data.Core;
using Fenvanex.Framework.Net.WebApi.Core.Model;
using Microsoft.Extensions.Options;
using System.Security.Cryptography;

namespace Fenvanex.Framework.Net.WebApi.Core.Services;

public class AppFileService<TAuthenticatedUser, TSettings>
    where TAuthenticatedUser : AuthenticatedUserBase
    where TSettings : WebApiSettingsBase, new()
{
    protected readonly IAppLogger _logger;
    protected readonly TSettings _settings;
    protected readonly IDbAppRepositoryBase<TAuthenticatedUser> _dataRepository;

    public AppFileService(IAppLogger logger, IOptionsSnapshot<TSettings> settings, IDbAppRepositoryBase<TAuthenticatedUser> dataRepository)
    {
        _logger = logger;
        _dataRepository = dataRepository;
        // IOptionsSnapshot yields the settings bound for the current scope, and the service keeps
        // that one instance for its lifetime.
        _settings = settings.Value;
    }

    /// <summary>
    /// Builds a temp copy of a stored file and returns its full path with the metadata needed to
    /// read it. It throws when the record is missing. Transit encryption needs both rsaPublicKey
    /// and requestedAesKeySize; with either one absent, the plain bytes are written.
    /// </summary>
    public virtual async Task<(string TempFileName, AppFile_DownloadMetadata Metadata)> PrepareDownloadTempFileAsync(int appFileId, string? rsaPublicKey, int? requestedAesKeySize)
    {
        var file = await _dataRepository.AppFile_GetForEdit(appFileId);
        if (file == null) throw new Exception("Fichier introuvable.");

        var sd = await _dataRepository.StorageDirectoryGetAsync((int)file.StorageDirectoryId!);
        var absolutePath = Path.Combine(sd!.Path, file.StorageName!);
        var tempFilePath = FileTools.NewFileInDirectory(_settings.TempDirectory, out string tempGuidName);

        // OriginalFileName joins Name and Extension directly because CommitTempFileAsync stores
        // the extension with its dot, e.g. "report" + ".pdf".
        var metadata = new AppFile_DownloadMetadata
        {
            Checksum = file.Checksum,
            OriginalFileName = file.Name + file.Extension
        };

        using (var physicalFileStream = new FileStream(absolutePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (var destStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write, System.IO.FileShare.None))
        {
            // Maillon 1 : Déchiffrement AES Storage
            Stream readerStream = physicalFileStream;
            // A null key size means CommitTempFileAsync stored the file unencrypted. Otherwise the
            // same key that AESHelper derives from the storage name at commit decrypts it.
            if (file.EncryptionKeySize != null)
            {
                var storageAes = AESHelper.Create(file.StorageName!, (int)file.EncryptionKeySize!);
                readerStream = new CryptoStream(physicalFileStream, storageAes.CreateDecryptor(), CryptoStreamMode.Read);
            }

            // --- MAILLON DE TRANSIT FINAL ---
            if (!string.IsNullOrEmpty(rsaPublicKey) && requestedAesKeySize.HasValue)
            {
                using var rsa = RSAHelper.BuildFromXmlString(rsaPublicKey);

                // A fresh key and IV are made for each download. Aes rejects key sizes it does not
                // support (128, 192 or 256 bits), so an unsupported requestedAesKeySize throws
                // here.
                using var transitAes = Aes.Create();
                transitAes.KeySize = requestedAesKeySize.Value;
                transitAes.GenerateKey();
                transitAes.GenerateIV();

                // Cryptage sauvé à chaud dans le DTO
                metadata.CipheredAESKey = RSAHelper.Encrypt<string>(rsa, transitAes.Key);
                metadata.AESIV = Convert.ToBase64String(transitAes.IV);
                metadata.AESKeySize = requestedAesKeySize.Value;

                using var transitEncryptor = transitAes.CreateEncryptor();
                using var transitCryptoStream = new CryptoStream(destStream, transitEncryptor, CryptoStreamMode.Write);

                await readerStream.CopyToAsync(transitCryptoStream);
                // Writes the last padded block; without it the tail of the data would be missing
                // from the temp copy.
                await transitCryptoStream.FlushFinalBlockAsync();
            }
            else
            {
                await readerStream.CopyToAsync(destStream);
            }
        }

        // The length is measured after both streams are disposed, so it covers everything written.
        // With transit encryption it is the ciphertext length, a multiple of 16 bytes.
        metadata.FinalLength = new FileInfo(tempFilePath).Length;
        return (tempFilePath, metadata);
    }

    /// <summary>
    /// Saves an incoming stream to a new temp file and returns only that file's name, which
    /// AppFile_SaveAsync later takes as TempFileGUID, plus the hash string. Transit decryption
    /// applies only when the key, encrypted AES key and IV are all given, and the MD5 is then taken
    /// over the decrypted bytes.
    /// </summary>
    public virtual async Task<(string TempFileName, string Hash)> ReceiveStreamAsync(
        Stream inputStream,
        string originalFileName,
        string? rsaPubPrivKey = null,
        string? encryptedAesKey = null,
        string? aesIV = null
    )
    {
        var tempFilePath = FileTools.NewFileInDirectory(_settings.TempDirectory, out string tempGuidName);

        try
        {
            using var md5 = MD5.Create();
            using var aes = Aes.Create();
            // Uses an 81920-byte buffer with asynchronous I/O. The file is closed at the end of
            // this block, before the hash is read.
            using (var sourceStream = new FileStream(tempFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 81920, true))
            {
                // Si les paramètres de déchiffrement de transit sont fournis, on configure le pipe
                // Chaîne d'écriture : Flux reçu -> Déchiffrement de transit éventuel -> Hash -> Fichier temporaire
                using var md5ToSourceStream = new CryptoStream(sourceStream, md5, CryptoStreamMode.Write);
                Stream writerTarget = md5ToSourceStream;
                CryptoStream? transitDecryptStream = null;

                if (!string.IsNullOrWhiteSpace(rsaPubPrivKey) && encryptedAesKey != null && aesIV != null)
                {
                    using var rsa = RSAHelper.BuildFromXmlString(rsaPubPrivKey);
                    var decryptedKeyBytes = RSAHelper.Decrypt<byte[]>(rsa, encryptedAesKey);
                    var ivBytes = Convert.FromBase64String(aesIV);

                    transitDecryptStream = new CryptoStream(md5ToSourceStream, aes.CreateDecryptor(decryptedKeyBytes, ivBytes), CryptoStreamMode.Write);
                    writerTarget = transitDecryptStream;
                }

                await inputStream.CopyToAsync(writerTarget);
                // Finishing the decryptor first pushes the remaining plain bytes into the hash
                // stream before its own final block is flushed.
                if (transitDecryptStream != null) await transitDecryptStream.FlushFinalBlockAsync();

                // Finishing the transit decryptor also finishes an inner CryptoStream, so the hash
                // stream may already be final, and flushing it a second time would throw.
                if (!md5ToSourceStream.HasFlushedFinalBlock) await md5ToSourceStream.FlushFinalBlockAsync();
            }

            // md5.Hash is only available once the final block has been processed above.
            string tempFileHash = Hasher.GetHashAsString(md5.Hash!);
            // Stores the hash beside the temp file under a .hash extension, e.g. "f.tmp" would get
            // "f.hash", for AppFile_SaveAsync to compare.
            await File.WriteAllTextAsync(Path.ChangeExtension(tempFilePath, ".hash"), tempFileHash);

            return (Path.GetFileName(tempFilePath), tempFileHash);
        }
        catch (Exception)
        {
            // Removes the partly written temp file, then rethrows the original exception.
            if (File.Exists(tempFilePath)) File.Delete(tempFilePath);
            throw;
        }
    }

    /// <summary>
    /// Places a temp file in a storage directory under a new GUID name and returns the id from
    /// saving its record. A positive id is looked up first. Null, zero, negative or unmatched ids
    /// fall back to the default directory, e.g. an unknown id 12 gives the default, and a missing
    /// default throws.
    /// </summary>
    public virtual async Task<int?> CommitTempFileAsync(string tempFilePath,
        string originalFileName, string fileHash, int? storageDirectoryId = null)
    {
        AppStorageDirectoryToList? storageDirectory;
        if (storageDirectoryId != null && storageDirectoryId > 0)
            storageDirectory = await _dataRepository.StorageDirectoryGetAsync(storageDirectoryId.Value); // dir not found then null
        else
            storageDirectory = await _dataRepository.StorageDirectoryGetDefaultAsync();

        if (storageDirectory == null)
            storageDirectory = await _dataRepository.StorageDirectoryGetDefaultAsync();

        if (storageDirectory == null)
            throw new Exception($"Could not find any StorageDirectory (Provided StorageDirectoryId : {storageDirectoryId})");

        if (string.IsNullOrWhiteSpace(storageDirectory.Path) || !Directory.Exists(storageDirectory.Path))
            throw new Exception($"Found storage directory (StorageDirectoryId : {storageDirectory.Id}), but Path : {storageDirectory.Path} does not exist on FileSystem !");

        var softwareSettings = await _dataRepository.GetSoftwareSettingAsync();
        // When there are no software settings or the key size is null, the file is stored
        // unencrypted with a null EncryptionKeySize, which PrepareDownloadTempFileAsync checks to
        // skip decryption.
        int? keySize = softwareSettings?.FileEncryptionKeySize;

        // The GUID is both the file name on disk and the AESHelper input. It is saved as
        // StorageName so PrepareDownloadTempFileAsync can rebuild both.
        string storageFileName = Guid.NewGuid().ToString();

        var filePath = Path.Combine(storageDirectory.Path, storageFileName);
        
        if (keySize != null)
        {
            var aes = AESHelper.Create(storageFileName, (int)keySize);
            using var inputStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.Read);
            using var destinationStream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            using var cryptoStream = new CryptoStream(destinationStream, aes.CreateEncryptor(), CryptoStreamMode.Write);
            await inputStream.CopyToAsync(cryptoStream); 
            await cryptoStream.FlushFinalBlockAsync();
        }
        else
            File.Copy(tempFilePath, filePath);
           
        // Size is the temp file's plain length, not that of the possibly encrypted stored file.
        // CreatedDate uses local time.
        var file = new AppFileToEdit {
            StorageDirectoryId = storageDirectory.Id,
            Size = new FileInfo(tempFilePath).Length,
            Checksum = fileHash,
            CreatedDate = DateTime.Now,
            Extension = Path.GetExtension(originalFileName),
            Name = Path.GetFileNameWithoutExtension(originalFileName),
            StorageName = storageFileName,
            EncryptionKeySize = keySize
        };

        return await _dataRepository.AppFile_EditAsync(file);
    }

    /// <summary>
    /// Validates the request, compares the stored hash with FileHash by exact case-sensitive string
    /// comparison, commits the file and removes the temp and .hash files. Commit failures are
    /// logged rather than thrown, so the response carries a null AppFileId. Validation and hash
    /// failures throw before cleanup, leaving both files on disk.
    /// </summary>
    public virtual async Task<AppFile_SaveResponse> AppFile_SaveAsync(AppFile_SaveRequest request)
    {
        if (string.IsNullOrWhiteSpace(request.TempFileGUID)) throw new Exception($"{nameof(AppFile_SaveRequest.TempFileGUID)} n'a pas été fourni !");
        if (string.IsNullOrWhiteSpace(request.OriginalFileName)) throw new Exception($"{nameof(AppFile_SaveRequest.OriginalFileName)} n'est pas valide '{request.OriginalFileName}' !");

        var tempFilePath = GetTempFilePath(request.TempFileGUID);

        var md5TmpFilePath = Path.ChangeExtension(tempFilePath, ".hash");

        if (!File.Exists(tempFilePath)) throw new Exception("TempFile introuvable");

        // Only the temp file's existence is checked above, so a missing .hash file makes this read
        // throw.
        var md5Hash = await File.ReadAllTextAsync(md5TmpFilePath);

        if (md5Hash != request.FileHash) throw new Exception("TempFile hash incorrect");

        int? newId = null;
        try
        {
            // No storage directory is passed, so the default directory is used.
            newId = await CommitTempFileAsync(tempFilePath, request.OriginalFileName, request.FileHash);
        }
        catch(Exception ex)
        {
            _logger.Error(ex);
        }
        finally
        {
            // Each delete has its own try, so a failure on the temp file still lets the .hash file
            // be removed.
            try
            {
                File.Delete(tempFilePath);
            }
            catch(Exception ex)
            {
                _logger.Error(ex);
            }
            try
            {
                File.Delete(md5TmpFilePath);
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        return new ()
        {
            AppFileId = newId
        };
    }

    /// <summary>
    /// Resolves a client-supplied temp file name inside the temp directory and requires the full
    /// path to sit directly in it. Names with separators, .. or an absolute path are rejected. With
    /// /data/tmp, "../etc/x" resolves to /data/etc/x and throws, and "a/b" resolves under
    /// /data/tmp/a and throws.
    /// </summary>
    private string GetTempFilePath(string tempFileName)
    {
        var tempDirectory = Path.GetFullPath(string.IsNullOrEmpty(_settings.TempDirectory) ? "." : _settings.TempDirectory);
        var tempFilePath = Path.GetFullPath(Path.Combine(tempDirectory, tempFileName));
        // TrimEndingDirectorySeparator lets a setting written with a trailing slash still match
        // GetDirectoryName's result, which has none.
        if (!string.Equals(Path.GetDirectoryName(tempFilePath), Path.TrimEndingDirectorySeparator(tempDirectory), StringComparison.Ordinal))
            throw new Exception("TempFile invalide");
        return tempFilePath;
    }
}
