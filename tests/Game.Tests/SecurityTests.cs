using Xunit;

public class SecurityTests
{
	// J24: MD5Wrapper.Md5Sum gives the lowercase hex digest.
	[Fact]
	public void Md5SumGivesLowercaseHexDigest()
	{
		Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", MD5Wrapper.Md5Sum(string.Empty));
		Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.Md5Sum("abc"));
	}
}
