/*
 * Empty subclass of XCarInput, a distinct type for AI inputs.
 */
using UnityEngine;

public class XAICarInput : XCarInput
{

}
