/*
 * Base SceneRoot finds its Canvas lazily and by default returns empty sub-scene lists and throws
 * from GetController. The generic form injects itself in Awake and gives its canvas the UI camera
 * when none is set. It forwards Update and LateUpdate to replaceable actions and creates and binds
 * its controller on first request. On destroy it removes itself from SceneLoader, disposes the
 * controller and unbinds the controller type.
 */
using System;
using strange.extensions.injector.api;
using UnityEngine;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Core
{
	public class SceneRoot : MonoBehaviour
	{
		private Canvas canvas;

		public Canvas Canvas
		{
			get
			{
				// Unity's null check also triggers a new lookup after the found Canvas has been
				// destroyed.
				if( this.canvas == null )
				{
					this.canvas = GetComponentInChildren<Canvas>();
				}

				return this.canvas;
			}
		}

		/// <summary>
		/// Subclasses must override this; SceneLoader calls it for every scene it loads.
		/// </summary>
		public virtual ISceneController GetController()
		{
			throw new NotImplementedException();
		}

		public virtual Type[] GetSubScenes()
		{
			return new Type[0];
		}

		public virtual Type[] GetDeferredSubScenes() {
			return new Type[0];
		}
	}
	

	public class SceneRoot<TSceneRoot, TSceneController> : SceneRoot
		where TSceneRoot : SceneRoot<TSceneRoot, TSceneController>
		where TSceneController : SceneController<TSceneController, TSceneRoot>
	{
		private readonly NLog.Log Log = NLog.Log.Logger<SceneRoot>();

		[Inject]
		public SceneLoader SceneLoader { get; set; }
		
		[Inject]
		public UICameraService UICameraService { get; set; }

		private ISceneController controller;

		public Action UpdateAction = () => {};
		public Action LateUpdateAction = () => {};

		private void Awake()
		{
			this.Log.Info("Awake: " + this.name);
			// Injection has to come first, because AssignUiCamera reads the injected
			// UICameraService.
			StartBehaviour.Binder.injector.Inject(this);

			AssignUiCamera();
		}

		private void AssignUiCamera()
		{
			if (Canvas != null && Canvas.worldCamera == null)
			{
				Canvas.worldCamera = UICameraService.UICamera;
			}
		}

		private void Update()
		{
			// The actions start as no-ops, but they are public fields and can be set to null.
			if ( this.UpdateAction != null )
			{
				this.UpdateAction();
			}
		}

		private void LateUpdate()
		{
			if ( this.LateUpdateAction != null )
			{
				this.LateUpdateAction();
			}
		}

		private void OnDestroy()
		{
			this.Log.Info("OnDestroy: " + this.name);
			this.DestroyController();
		}

		private void DestroyController()
		{
			this.SceneLoader.RemoveController(typeof(TSceneRoot));
			if( this.controller != null )
			{
				this.controller.Dispose();
			}

			StartBehaviour.Binder.Unbind<TSceneController>();
		}

		public override ISceneController GetController()
		{
			if( this.controller == null )
			{
				// Created once through the public parameterless constructor and bound as a value,
				// so later injections receive this same instance.
				this.controller = Activator.CreateInstance<TSceneController>();
				StartBehaviour.Binder.Bind<TSceneController>().ToValue(this.controller);
			}

			return this.controller;
		}
	}
}
