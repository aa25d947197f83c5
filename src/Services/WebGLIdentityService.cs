/*
 * Handles identity association on WebGL: Init does nothing, and AssociateWithFacebook immediately
 * yields AssociationSuccess without calling the merge handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Alsanor.Services.Identity;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Services
{
	public class WebGLIdentityService : IIdentityService
	{
		public void Init ()
		{
		}

		public IEnumerator<IdentityResult> AssociateWithFacebook(Func<string,string, IEnumerator<string>> mergeHandler)
		{
			return Coroutines.Coroutines.Yield(IdentityResult.AssociationSuccess);
		}
	}
}
