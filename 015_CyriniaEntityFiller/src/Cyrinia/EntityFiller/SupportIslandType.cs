/*
 * Names four support island kinds: thin, thick, interface and first layer.
 */
namespace Cyrinia.EntityFiller;

public enum SupportIslandType {
  Thin,
  Thick,
  Interface,
  FirstLayer
}
