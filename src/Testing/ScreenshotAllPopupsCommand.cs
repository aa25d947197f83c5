/*
 * Opens each popup exposed by LocalisationTestController and saves a screenshot of it through the
 * UI camera. Execute reflects over the controller's public instance methods, and for every one
 * carrying a Screenshot attribute appends steps to a single coroutine chain: invoke the method,
 * wait the attribute's Duration, capture, wait two seconds, then unload the scene of the
 * attribute's root type. The chain is wrapped by Assert.StartWrite and Assert.FinishWrite and
 * finally yields isSuccess.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using Assert = Alsanor.Adv5.Core.Assert;

namespace Alsanor.Adv5.Testing
{
    public class ScreenshotAllPopupsCommand : IResultCommandAsync<bool>
    {
        private readonly string exportDirectory;
        private bool isSuccess;
        /// <summary>
        /// Counter appended to each file name and bumped on every capture, so captures in one run
        /// get distinct names.
        /// </summary>
        private int index;
        private Camera camera;
        
        public ScreenshotAllPopupsCommand(string exportDirectory)
        {
            this.exportDirectory = exportDirectory;
        }
        
        [Inject]
        public strange.extensions.injector.api.IInjector Injector { private get; set; }
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }
        [Inject]
        public SceneLoader SceneLoader { private get; set; }

        public IEnumerator<bool> Execute()
        {
            Assert.StartWrite();

            isSuccess = true;
            
            camera = CameraUtils.GetCamera("UICamera");
            
            IEnumerator co = Coroutines.Coroutines.Empty();

            var testController = new LocalisationTestController();
            
            // Injected before any of its methods are invoked, so its [Inject] properties are set
            // when the chained steps call them.
            Injector.Inject(testController);
            var methods = testController.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance);
            
            for (int i = 0; i < methods.Length; i++)
            {
                var method = methods[i];
                var attributes = method.GetCustomAttributes(typeof(Screenshot), false);
            
                if (attributes.Length == 1)
                {
                    Screenshot attribute = attributes[0] as Screenshot;
                    var controller = testController;

                    // Each step is passed as a lambda, so the popup is opened and captured only
                    // when the chain reaches it; the invoked method's return value is cast to
                    // IEnumerator, so it is expected to return one.
                    co = co
                        .ContinueWith(() => (IEnumerator)method.Invoke(controller, new object[0]))
                        .ContinueWith(() => new WaitForSeconds(attribute.Duration))
                        .ContinueWith(() => Screenshot(attribute.SceneRootType + "::" + method.Name))
                        .ContinueWith(() => new WaitForSeconds(2.0f))
                        .ContinueWith(() => SceneLoader.Unload(attribute.SceneRootType));
                }
            }
            
            return co
                .ContinueWith(() => Assert.FinishWrite())
                .ContinueWith(() => isSuccess);
        }
        
        private void Screenshot(string classAndMethod)
        {
            // For root type Alsanor.Adv5.Testing.MaterialRewardsTestRoot, method Open and index 0,
            // the file is "Alsanor.Adv5.Testing.MaterialRewardsTestRoot::Open_0.png" inside
            // exportDirectory.
            string path = Path.Combine(exportDirectory, string.Format("{0}_{1}.png", classAndMethod, index++));
            camera.CaptureScreenshot(path, 0.5f);
        }
    }
}
