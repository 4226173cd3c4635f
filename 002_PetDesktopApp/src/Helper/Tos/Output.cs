/*
 * Wraps SDK responses and errors behind provider-neutral types, so both client adapters can return
 * the same types. Each type stores the raw SDK object plus delegates that know how to read one
 * field from it. Values are read when a property is accessed, not when the object is built.
 */
namespace PetDesktopApp.Helper.Tos;

public class GetObjectOutput : IDisposable
{
    Func<object /*GetObjectOutput*/, Stream>? getContentFun = null;
    Func<object /*GetObjectOutput*/, string>? getETagFun = null;
    IDisposable? innerTosObj = null;

    /// <summary>
    /// obj is the SDK response. It is held here and released by Dispose.
    /// </summary>
    public GetObjectOutput(IDisposable obj, Func<object, Stream>? getContentFun, Func<object, string>? getETagFun)
    {
        innerTosObj = obj;
        this.getContentFun = getContentFun;
        this.getETagFun = getETagFun;
    }

    /// <summary>
    /// Content is null when no delegate was given, and each access invokes the delegate again.
    /// </summary>
    public Stream? Content => getContentFun?.Invoke(innerTosObj);

    public string? ETag => getETagFun?.Invoke(innerTosObj);

    public void Dispose()
    {
        // Disposing releases the SDK response, which a caller has to do after it finishes with
        // Content.
        innerTosObj?.Dispose();
    }
}

public class PutObjectOutput
{
    Func<object /*PutObjectOutput*/, string> getETagFun;
    Func<object /*PutObjectOutput*/, string> getVersionIDFun;
    Object orignPutObjectOutput;

    public PutObjectOutput(Func<object, string> getETagFun, Func<object, string>? getVersionIDFun,
        object orignPutObjectOutput)
    {
        this.getETagFun = getETagFun;
        this.getVersionIDFun = getVersionIDFun;
        this.orignPutObjectOutput = orignPutObjectOutput;
    }

    public string ETag => getETagFun.Invoke(orignPutObjectOutput);
    public string VersionID => getVersionIDFun.Invoke(orignPutObjectOutput);
}

public class TosException : Exception
{
    Func<Exception, string?>? getErrorCodeFun;
    Func<Exception, string?>? getRequestIdFun;

    public TosException(string message, Exception e, Func<Exception, string?>? getErrorCodeFun,
        Func<Exception, string?>? getRequestIdFun) : base(message, e)
    {
        this.getErrorCodeFun = getErrorCodeFun;
        this.getRequestIdFun = getRequestIdFun;
    }

    /// <summary>
    /// Both codes are read from InnerException, which is the SDK exception passed to the
    /// constructor.
    /// </summary>
    public string? ErrorCode => getErrorCodeFun?.Invoke(InnerException);
    public string? RequestID => getRequestIdFun?.Invoke(InnerException);
}
