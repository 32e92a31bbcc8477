// Stand-in for the control library's MaskFormat enum (C1.WPF), which no file of the project holds.
namespace C1.WPF
{
    public enum MaskFormat
    {
        IncludePrompt,
        IncludeLiterals,
        IncludePromptAndLiterals,
        ExcludePromptAndLiterals
    }
}
