/*
 * Translates strings, with or without extra arguments, and switches the active language.
 */
namespace Alvono.Forms.Localization
{
  public interface ILocalizer
  {
    string Translate(string toTranslate);

    void SetLanguage(string language);

    string Translate(string toTranslate, params object[] args);
  }
}
