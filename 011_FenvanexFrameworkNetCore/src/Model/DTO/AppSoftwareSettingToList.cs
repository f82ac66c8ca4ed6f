/*
 * List-row shape holding an identifier and one optional file encryption key size.
 */
using Fenvanex.Framework.Net.Core.Model.Base;

namespace Fenvanex.Framework.Net.Core.Model.DTO
{
	public class AppSoftwareSettingToList : ObjectWithId
	{
		public int? FileEncryptionKeySize { get; set; }

		public AppSoftwareSettingToList() { }
	}
}
