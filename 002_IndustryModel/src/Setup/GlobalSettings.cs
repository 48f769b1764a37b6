/*
 * Plain holder for global settings; BaseGameData creates it with defaults.
 */
namespace IndustryModel.Setup
{
    public class GlobalSettings
    {
        // Newspaper Entropy
        public int FunNewspaperCount = 8;
        public string FunNewspaperPrefix = "np_fun_top";
    }
}
