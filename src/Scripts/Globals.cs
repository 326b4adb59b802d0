/*
 * Declares GenericCallback, a void delegate that takes any number of object arguments.
 */
using System;

public delegate void GenericCallback(params System.Object[] list);
