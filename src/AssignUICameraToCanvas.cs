/*
 * Declares a MonoBehaviour with an empty body, so attaching it adds no behaviour.
 */
using UnityEngine;
using strange.extensions.injector.api;
using Alsanor.Adv5.Services;

public class AssignUICameraToCanvas : MonoBehaviour {}
