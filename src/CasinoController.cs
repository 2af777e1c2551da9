/*
 * Subclass of ItemListController that adds no members of its own.
 */
using UnityEngine;
using System.Runtime.CompilerServices;


public class CasinoController : ItemListController
{
}
