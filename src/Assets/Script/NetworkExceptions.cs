using System;

/// <summary>
/// 通信処理の例外. NetworkRequestManager.ExceptionHandler が種類ごとにステータスへ変換する
/// </summary>
public class MaintenanceException : Exception
{
	public MaintenanceException(string message) : base(message) {}
}

public class VersionException : Exception
{
	public VersionException(string message) : base(message) {}
}

public class DecryptException : Exception
{
	public DecryptException(string message) : base(message) {}
}

public class ConnectionException : Exception
{
	public ConnectionException(string message) : base(message) {}
}

public class ResponseChecksumException : Exception
{
}

public class ImageNotFoundException : Exception
{
	public RequestImageAction action;

	public ImageNotFoundException(string message) : base(message) {}
}

public class CacheException : Exception
{
}

public class DummyImageException : Exception
{
	public DummyImageException(string message) : base(message) {}
}
