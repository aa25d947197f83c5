/*
 * Stores the camera passed to Init and exposes it as UICamera; the field is set before the
 * non-null assertion runs.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Services
{
	public class UICameraService
	{
	    private Camera uiCamera;

	    public UICameraService()
		{
		}

	    public Camera UICamera => uiCamera;

        public void Init(Camera uiCamera)
		{
            this.uiCamera = uiCamera;
            Assert.That(uiCamera != null, "UI Camera could not be found!");
        }
	}
}
