namespace PetDesktopApp.Helper.Tos;

/// <summary>
/// 对象存储 (火山 TOS 或阿里 OSS)
/// </summary>
public interface ITosClient
{
    GetObjectOutput GetObject(string bucketName, string key, string? eTag = null);

    Task<PutObjectOutput> PutObjectAsync(string bucket, string objKet, Stream contentStream, CancellationToken cancellationToken, Dictionary<string, string>? meta = null);
}
