/*
 * Stand-in for the maker's "Analir conf" jar (Analirv10.jar, not in the tree), which the Importacao plug-in runs as
 * `java -jar <PathAnalirJar> "<declaration xml>"` to regenerate the IRPF program's .conf of an edited declaration.
 * What the real .conf holds is unknown: this one writes, beside the XML, <name>.conf with the XML's name, size and
 * SHA-256. A Windows path (backslashes) is read as the same path with slashes.
 */
import java.nio.file.Files;
import java.nio.file.Path;
import java.nio.file.Paths;
import java.security.MessageDigest;

public class AnalirConf {
    public static void main(String[] args) throws Exception {
        Path xml = Paths.get(args[0]);
        if (!Files.exists(xml)) xml = Paths.get(args[0].replace('\\', '/'));
        byte[] data = Files.readAllBytes(xml);
        StringBuilder hash = new StringBuilder();
        for (byte b : MessageDigest.getInstance("SHA-256").digest(data)) hash.append(String.format("%02x", b));
        String name = xml.getFileName().toString();
        Path conf = xml.resolveSibling(name.replaceAll("\\.xml$", "") + ".conf");
        Files.write(conf, (name + "\n" + data.length + "\n" + hash + "\n").getBytes("UTF-8"));
    }
}
