// The WebGL build's parts for the maker's SBS config service (WebGLConfigService): where fetched config documents are
// kept, how they are checked and how versions are merged. The config service stand-in serves shipped documents and
// uses none of them.
using Alsanor.Services.ConfigServiceV2;

namespace Alsanor.Adv5.Services
{
    public class WebGLSbsConfigStorage : ISbsConfigStorage
    {
    }

    public class WebGLSbsConfigValidation : ISbsConfigValidation
    {
    }

    public class WebGLSbsConfigMergeStrategy : ISbsConfigMergeStrategy
    {
    }
}
