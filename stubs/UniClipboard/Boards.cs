// Stands in for UniClipboard's boards (IBoard, AndroidBoard; global namespace), the platform clipboards
// behind the project's UniClipboard class. There is no system clipboard here: the board keeps the text
// in memory for the program's run.
public interface IBoard
{
    void SetText(string str);
    string GetText();
}

public class AndroidBoard : IBoard
{
    private static string clipboard = string.Empty;

    public void SetText(string str)
    {
        clipboard = str ?? string.Empty;
    }

    public string GetText()
    {
        return clipboard;
    }
}
